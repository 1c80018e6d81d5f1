/*
 * Runs encrypted SQL schema scripts from the program's startup folder against the configured
 * database, one file at a time, and logs each step to a rich text box. The constructor lists the
 * .enc files, sets the 4.0 and PA flags from their name prefixes, and reads the BP version row
 * through RefreshBP. The compare button copies the checked names into parFiles and starts the
 * BackgroundWorker, whose DoWork runs StartSchemaUpgrade: for each file in sorted order it calls
 * DecryptFile and then ExecScript, which splits the text on GO lines and runs the batches in one
 * transaction. The first failure stops the run. Afterwards the BP row and three component versions
 * are read again and compared with their values from before the run. Worker-thread code reaches
 * the UI through LogInfo, SetInfo and bw.ReportProgress, and RunWorkerCompleted re-enables the
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace PragmaSQL_STRLyginimas
{
    public partial class FLyginimas : Form
    {
        /// <summary>
        /// Set by the constructor when any .enc file name starts with "SPA"; RefreshBP then queries
        /// dbo.BPPA.
        /// </summary>
        bool lyginimasPA = false;
        /// <summary>
        /// Set by the constructor when any .enc file name starts with "S40"; RefreshBP then queries
        /// dbo.BP. Both flags can be true at once.
        /// </summary>
        bool lyginimas40 = false;

        /// <summary>
        /// Bare file names, not paths, of the checked list items. The list is rebuilt on each
        /// compare click and read by the worker thread, which joins each name with appPath.
        /// </summary>
        List<string> parFiles = new List<string>();
        /// <summary>
        /// The folder that is scanned for .enc files and that the worker uses to rebuild full file
        /// paths.
        /// </summary>
        string appPath = "";

        public FLyginimas()
        {
            InitializeComponent();
            this.Text = Program.AppName + " - " + GlbSettings.NiceConn;

            appPath = Application.StartupPath;
            tbxSTRFilePath.Text = appPath;

            lblVersion.Text = "v" + Application.ProductVersion;

            // Only the top level of the startup folder is searched, and the match on the extension
            // ignores case on Windows file systems.
            string[] encFiles = Directory.GetFiles(appPath, "*.enc");
            List<string> fileNames = new List<string>();

            foreach (String encFile in encFiles)
            {
                fileNames.Add(Path.GetFileName(encFile));
                // StartsWith here is case-sensitive, so a file named "s40..." is listed but sets
                // no flag.
                if (Path.GetFileName(encFile).StartsWith("S40"))
                {
                    lyginimas40 = true;
                }
                else if (Path.GetFileName(encFile).StartsWith("SPA"))
                {
                    lyginimasPA = true;
                }
            }

            // Must come after the loop, because RefreshBP reads the two flags; with neither flag
            // set it does nothing.
            RefreshBP();

            // Sorted by plain string order, so "S40_10.enc" comes before "S40_9.enc".
            // StartStartSchemaUpgrade sorts the checked names again in the same way.
            fileNames = fileNames.OrderBy(q => q).ToList();

            foreach (string fileName in fileNames)
            {
                // Every file starts checked, so a run with no changes executes all of them.
                clbxSTRFiles.Items.Add(fileName, true);
            }
        }

        private void LogBP()
        {
            string tBP = GlbSettings.BP.Replace(", ", "\n");

            // RefreshBP runs on the UI thread from the constructor and on the worker thread after
            // a run, so the append is marshalled through Invoke when needed.
            if (rtbxInfo.InvokeRequired)
            {
                rtbxInfo.Invoke(new MethodInvoker(delegate
                {
                    rtbxInfo.AppendText(tBP + "\n");
                    rtbxInfo.Refresh();
                    // Moving the caret to the end and scrolling keeps the newest line in view.
                    rtbxInfo.SelectionStart = rtbxInfo.Text.Length;
                    rtbxInfo.ScrollToCaret();
                    rtbxInfo.Refresh();
                }));
            }
            else
            {
                rtbxInfo.AppendText(tBP + "\n");
                rtbxInfo.Refresh();
                rtbxInfo.SelectionStart = rtbxInfo.Text.Length;
                rtbxInfo.ScrollToCaret();
                rtbxInfo.Refresh();
            }
        }

        /// <summary>
        /// Reads the version row for each product flag that is set, stores it in GlbSettings.BP and
        /// logs it. When both flags are set, the PA row is read second and is the value left in
        /// GlbSettings.BP.
        /// </summary>
        private void RefreshBP()
        {
            try
            {

                if (lyginimas40)
                {
                    using (SqlConnection tConnection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
                    {
                        using (SqlCommand Komanda = new SqlCommand("", tConnection))
                        {
                            tConnection.Open();

                            Komanda.CommandType = CommandType.Text;
                            // isnull(...,0) makes the query return 0 rather than no row when the
                            // column is missing, so the ToString comparison below always has a
                            // value to test.
                            Komanda.CommandText = "SELECT isnull((SELECT 1 FROM sys.columns WHERE Name = 'PataisymuVersija' AND Object_ID = Object_ID(N'dbo.BP')),0)";
                            // The query is chosen by whether the PataisymuVersija column exists,
                            // so older schemas without it are still read.
                            if (Komanda.ExecuteScalar().ToString() == "1")
                            {
                                Komanda.CommandText = "SELECT '-- Pragma 4.0 --, Kam: ' + CAST(isnull(Kam,0) as nvarchar(50)) + ', DVersija: ' + CAST(isnull(DVersija,'') as nvarchar(50)) + ', DVersijaP: ' + CAST(isnull(DVersijaP,'') as nvarchar(50)) + ', PakeitVersija: ' + CAST(isnull(PakeitVersija,'') as nvarchar(50)) + ', Pataisymų versija: ' + CAST(isnull(PataisymuVersija,'') as nvarchar(50)) FROM dbo.BP WHERE Vart = 'dbo'";
                            }
                            else
                            {
                                Komanda.CommandText = "SELECT '-- Pragma 4.0 --, Kam: ' + CAST(isnull(Kam,0) as nvarchar(50)) + ', DVersija: ' + CAST(isnull(DVersija,'') as nvarchar(50)) + ', DVersijaP: ' + CAST(isnull(DVersijaP,'') as nvarchar(50)) + ', PakeitVersija: ' + CAST(isnull(PakeitVersija,'') as nvarchar(50)) FROM dbo.BP WHERE Vart = 'dbo'";
                            }
                            // The cast throws if the column value is DBNull, and a missing row
                            // gives null, which LogBP then fails on. Both cases end in the
                            // SystemException catch below.
                            GlbSettings.BP = (string)Komanda.ExecuteScalar();

                            tConnection.Close();
                            LogBP();
                        }
                    }
                }
                if (lyginimasPA)
                {
                    using (SqlConnection tConnection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
                    {
                        using (SqlCommand Komanda = new SqlCommand("", tConnection))
                        {
                            tConnection.Open();
                            Komanda.CommandType = CommandType.Text;
                            Komanda.CommandText = "SELECT isnull((SELECT 1 FROM sys.columns WHERE Name = 'PataisymuVersija' AND Object_ID = Object_ID(N'dbo.BPPA')),0)";
                            if (Komanda.ExecuteScalar().ToString() == "1")
                            {
                                Komanda.CommandText = "SELECT '-- Pragma PA --, Versija: ' + CAST(isnull(DVersija,'') as nvarchar(50)) + ', Pakeitimai: ' + CAST(isnull(Sodra,'') as nvarchar(50)) + ', Pataisymų versija: ' + CAST(isnull(PataisymuVersija,'') as nvarchar(50)) FROM dbo.BPPA WHERE Vart = 'dbo'";
                            }
                            else
                            {
                                // Without the column, the PA summary still shows the same field,
                                // filled with a dash.
                                Komanda.CommandText = "SELECT '-- Pragma PA --, Versija: ' + CAST(isnull(DVersija,'') as nvarchar(50)) + ', Pakeitimai: ' + CAST(isnull(Sodra,'') as nvarchar(50)) + ', Pataisymų versija: -' FROM dbo.BPPA WHERE Vart = 'dbo'";
                            }

                            GlbSettings.BP = (string)Komanda.ExecuteScalar();

                            tConnection.Close();

                            LogBP();
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                // SqlException, connection failures and the cast errors above all derive from
                // SystemException, so any of them shows a message box and leaves GlbSettings.BP
                // unchanged from that query.
                MessageBox.Show("Klaida tikrinant BP: " + ex.Message, Program.AppName);
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Application.Exit also ends the message loop, so the program stops even if this form
            // is not the main one.
            this.Close();
            Application.Exit();
        }

        private void btnLyginti_Click(object sender, EventArgs e)
        {
            // Resets the bar directly; this runs on the UI thread, so no Invoke is needed.
            ReportProgress(0);

            parFiles = new List<string>();

            // CheckedItems holds the file names added in the constructor, so ToString gives back
            // each name.
            foreach (var item in this.clbxSTRFiles.CheckedItems)
            {
                parFiles.Add(item.ToString());
            }

            if (parFiles.Count > 0)
            {
                // The compare button is disabled before the worker starts. RunWorkerAsync throws
                // if the worker is already busy, so a second click cannot start another run.
                DisableControls(true);
                bw.RunWorkerAsync();
            }
            else
            {
                LogInfo("Nėra lyginimo failų arba jie nepasirinkti");
            }
        }

        /// <summary>
        /// Asks the stored procedure dbo.RSExpList for the exporter console version through its
        /// output parameter. It returns "???" if the call fails, and an empty string if the output
        /// is NULL, since DBNull.ToString gives "".
        /// </summary>
        string GetRSConsoleVersion()
        {
            string info = "1.0.0.0";

            try
            {

            using (SqlConnection tConnection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
            {
                using (SqlCommand Komanda = new SqlCommand("", tConnection))
                {
                    tConnection.Open();

                    // As a StoredProcedure command, CommandText is only the procedure name, and
                    // the parameter list supplies the output value.
                    Komanda.CommandType = CommandType.StoredProcedure;
                    Komanda.CommandText = "[dbo].[RSExpList]";

                    Komanda.Parameters.Add(new SqlParameter("rsExpConsoleVersija", SqlDbType.NVarChar, 50));
                    Komanda.Parameters["rsExpConsoleVersija"].Direction = ParameterDirection.Output;

                    Komanda.ExecuteNonQuery();

                    info = Komanda.Parameters["rsExpConsoleVersija"].Value.ToString();

                    tConnection.Close();
                }
            }
            
            }
            catch (SystemException)
            {
                info = "???";
            }

            return info;
        }

        /// <summary>
        /// Same pattern as GetRSConsoleVersion, but calls dbo.IMASVersija with output parameter T
        /// of up to 20 characters.
        /// </summary>
        string GetIMASVersion()
        {
            string info = "1.0.0.0";

            try
            {
                using (SqlConnection tConnection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
                {
                    using (SqlCommand Komanda = new SqlCommand("", tConnection))
                    {
                        tConnection.Open();

                        Komanda.CommandType = CommandType.StoredProcedure;
                        Komanda.CommandText = "[dbo].[IMASVersija]";

                        Komanda.Parameters.Add(new SqlParameter("T", SqlDbType.NVarChar, 20));
                        Komanda.Parameters["T"].Direction = ParameterDirection.Output;

                        Komanda.ExecuteNonQuery();

                        info = Komanda.Parameters["T"].Value.ToString();

                        tConnection.Close();
                    }
                }
            }
            catch (SystemException)
            {
                info = "???";
            }

            return info;
        }

        /// <summary>
        /// Reads the extensions version from output V, and a note of up to 500 characters from
        /// output InfoMsg. On failure the version is "???" and infoMsg stays "".
        /// </summary>
        string GetPragmaExtensionsVersion(out string infoMsg)
        {
            string info = "1.0.0.0";

            infoMsg = "";

            try
            {
                using (SqlConnection tConnection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
                {
                    using (SqlCommand Komanda = new SqlCommand("", tConnection))
                    {
                        tConnection.Open();

                        Komanda.CommandType = CommandType.StoredProcedure;
                        Komanda.CommandText = "[dbo].[PrExtVersija]";

                        Komanda.Parameters.Add(new SqlParameter("V", SqlDbType.NVarChar, 20));
                        Komanda.Parameters["V"].Direction = ParameterDirection.Output;
                        Komanda.Parameters.Add(new SqlParameter("InfoMsg", SqlDbType.NVarChar, 500));
                        Komanda.Parameters["InfoMsg"].Direction = ParameterDirection.Output;

                        Komanda.ExecuteNonQuery();

                        info = Komanda.Parameters["V"].Value.ToString();
                        infoMsg = Komanda.Parameters["InfoMsg"].Value.ToString();

                        tConnection.Close();
                    }
                }
            }
            catch (SystemException)
            {
                info = "???";
            }

            return info;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. It records the three component versions, runs each
        /// checked file in sorted order, and stops at the first file that fails to decrypt or
        /// execute. After the loop it re-reads BP and the versions and warns about each one that
        /// changed.
        /// </summary>
        private void StartSchemaUpgrade()
        {
            string infoMsg = "";
            string curIMASVersija = GetIMASVersion();
            string curRSConsoleVersija = GetRSConsoleVersion();

            // The infoMsg from this first call is overwritten by the second call after the run,
            // and only that second value is shown.
            string curPrExtVersija = GetPragmaExtensionsVersion(out infoMsg);

            LogInfo("---------------------------------------------------------------------------------------------");
            LogInfo("PragmaExtensions.exe versija: " + curPrExtVersija);
            LogInfo("Pragma 4.0 iMAS versija: " + curIMASVersija);
            LogInfo("Pragma RS Exporter Console versija: " + curRSConsoleVersija);
            LogInfo("---------------------------------------------------------------------------------------------");

            bool execFile = true;

            // Sorting makes the order of execution independent of the order in which items were
            // checked.
            var files = parFiles.OrderBy(q => q).ToList();

            for (int i = 0; i < files.Count; i++)
            {
                // parFiles holds bare names, so each is rebuilt against the startup folder.
                string encFile = Path.Combine(appPath, files[i]);

                if (File.Exists(encFile))
                {

                    string decFileContent = "";
                    LogInfo("Vykdoma " + Path.GetFileName(encFile) + " struktūros lyginimo failas");

                    // At the top of each pass execFile is still true, because every failure below
                    // returns from the method.
                    if (execFile)
                        execFile = DecryptFile(encFile, out decFileContent);
                    else
                    {
                        LogInfo("Lyginimo procesas nutrauktas");
                        LogInfo("---------------------------------------------------------------------------------------------");
                        bw.ReportProgress(0);
                        return;
                    }

                    if (execFile)
                    {
                        string failoNr = (i + 1).ToString() + "/" + files.Count.ToString();
                        // failoNr is a 1-based position such as "2/5", shown in the status label.
                        execFile = ExecScript(encFile, decFileContent, failoNr);
                    }
                    else
                    {
                        LogInfo("Lyginimo procesas nutrauktas");
                        LogInfo("---------------------------------------------------------------------------------------------");
                        bw.ReportProgress(0);
                        return;
                    }

                    // ExecScript returns true both on success and when a file is skipped, so only
                    // a real error stops the loop here.
                    if (!execFile)
                    {
                        LogInfo("Lyginimo procesas nutrauktas");
                        LogInfo("---------------------------------------------------------------------------------------------");
                        bw.ReportProgress(0);
                        return;
                    }
                }
                else
                {
                    // A file that vanished after it was listed is logged and passed over, and the
                    // run goes on with the next name.
                    LogInfo("Failas " + Path.GetFileName(encFile) + " neegzistuoja");
                    bw.ReportProgress(0);
                }
            }


            LogInfo("---------------------------------------------------------------------------------------------");
            // Called from the worker thread here, which is why LogBP marshals its writes to the
            // box.
            RefreshBP();
            LogInfo("---------------------------------------------------------------------------------------------");

            string newPrExtVersija = GetPragmaExtensionsVersion(out infoMsg);
            // A version of "???" on only one side also counts as a change; two failures in a row
            // compare equal and show nothing.
            if (curPrExtVersija != newPrExtVersija)
            {
                if (infoMsg != "")
                {
                     // When the procedure returned its own note, that note replaces the standard
                     // warning text.
                     MessageBox.Show(infoMsg, Program.AppName, MessageBoxButtons.OK,	MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show("Keitėsi PragmaExtensions.exe versija iš: " + curPrExtVersija + " į:" + newPrExtVersija + "\n\nBūtina jį atnaujinti į versiją: " + newPrExtVersija, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }           

            string newRSConsoleVersija = GetRSConsoleVersion();
            if (curRSConsoleVersija != newRSConsoleVersija)
            {
                MessageBox.Show("Keitėsi PragmaRSExporterConsole.exe versija iš: " + curRSConsoleVersija + " į:" + newRSConsoleVersija + "\n\nJei šis modulis naudojamas būtina jį atnaujinti į versiją: " + newRSConsoleVersija, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            string newIMASVersija = GetIMASVersion();
            if (curIMASVersija != newIMASVersija)
            {
                MessageBox.Show("Keitėsi Pragma 4.0 iMAS versija iš: " + curIMASVersija + " į:" + newIMASVersija + "\n\nJei šis modulis naudojamas būtina jį užkeisti į versiją: " + newIMASVersija, Program.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            LogInfo("---------------------------------------------------------------------------------------------");
            LogInfo("PragmaExtensions.exe versija: " + newPrExtVersija);
            LogInfo("Pragma 4.0 iMAS versija: " + newIMASVersija);
            LogInfo("Pragma RS Exporter Console versija: " + newRSConsoleVersija);
            LogInfo("---------------------------------------------------------------------------------------------");
        }

        /// <summary>
        /// Appends one log line with a 24-hour timestamp, for example "14:05:09 : text". It is safe
        /// to call from either thread because it marshals through Invoke when needed.
        /// </summary>
        private void LogInfo(string text)
        {
            if (rtbxInfo.InvokeRequired)
            {
                rtbxInfo.Invoke(new MethodInvoker(delegate
                {
                    rtbxInfo.AppendText(DateTime.Now.ToString("HH:mm:ss") + " : " + text + "\n");
                    rtbxInfo.Refresh();
                    rtbxInfo.SelectionStart = rtbxInfo.Text.Length;
                    rtbxInfo.ScrollToCaret();
                    rtbxInfo.Refresh();
                }));
            }
            else
            {
                rtbxInfo.AppendText(DateTime.Now.ToString("HH:mm:ss") + " : " + text + "\n");
                rtbxInfo.Refresh();
                rtbxInfo.SelectionStart = rtbxInfo.Text.Length;
                rtbxInfo.ScrollToCaret();
                rtbxInfo.Refresh();
            }
           
        }

        /// <summary>
        /// Runs one decrypted script as GO-separated batches inside a single transaction on a new
        /// connection, so a file is applied in full or not at all. It returns true on commit or on
        /// a skip message and false on any error; the caller stops the run on false.
        /// </summary>
        bool ExecScript(string encFile, string decFileContent, string failoNr)
        {
            bool ret = false;

            SetInfo("Vykdomas failo " + Path.GetFileName(encFile) + " lyginimo skriptas " + failoNr);

            // Split this command into several commands when it finds a line with just  “GO “ on it.
            Regex delimeter = new Regex(@"^\s*GO\s*$",
                      RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // The pattern matches a line holding only GO, in any case and with any surrounding
            // whitespace; "GO 5" is not a separator. For example, "A\nGO\nB" splits into "A\n" and
            // "\nB". Empty pieces, such as when the text ends with GO, are dropped.
            string[] commandStrings = delimeter.Split(decFileContent).Where(s => s != string.Empty).ToArray();
            

            using (SqlConnection connection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
            {
                try
                {
                    // The handler is attached before Open so that PRINT output from every batch
                    // reaches the log.
                    connection.InfoMessage += new SqlInfoMessageEventHandler(connection_InfoMessage);

                    connection.Open();

                    int commandCount = commandStrings.Length;
                    int count = 1;

                    using (SqlTransaction transaction = connection.BeginTransaction())
                    {
                        using (SqlCommand command = new SqlCommand("", connection, transaction))
                        {
                            // A timeout of 0 removes the limit; otherwise each batch may run up to
                            // 300 seconds.
                            if (chxUseUnlimitedTimeout.Checked)
                                command.CommandTimeout = 0;
                            else
                                command.CommandTimeout = 300;

                            command.CommandType = CommandType.Text;

                            foreach (string commandString in commandStrings)
                            {
                                try
                                {

                                    command.CommandText = commandString;

                                    // The checkbox is read again before each batch, so a change
                                    // made during a run applies from the next batch on.
                                    if (chxUseUnlimitedTimeout.Checked)
                                        command.CommandTimeout = 0;
                                    else
                                        command.CommandTimeout = 300;

                                    command.ExecuteNonQuery();
                                    LogInfo("Komanda " + count.ToString() + " iš " + commandCount.ToString() + " įvykdyta");
                                }
                                catch (SqlException SQLEx)
                                {
                                    //catches reentrance stop message
                                    if (SQLEx.Message.StartsWith("Praleidimo pranešimas:"))
                                    {
                                        LogInfo("Failas " + Path.GetFileName(encFile) + " yra praleidžiamas (" + SQLEx.Message + ")");
                                        SetInfo("Failas praleistas");
                                        return true;
                                    }

                                    if (GlbSettings.DebugMode)
                                    {
                                        // The dialog must be created on the UI thread, so it is
                                        // shown through Invoke and blocks the worker until it is
                                        // closed.
                                        this.Invoke(new Action(() =>
                                        {
                                            FMsg tFMsg = new FMsg(commandString);
                                            tFMsg.ShowDialog();
                                        }));
                                    }

                                    ret = false;
                                    try
                                    {
                                        // Rollback undoes every earlier batch of this file. If
                                        // rollback itself throws, the catch below logs both the
                                        // SQL error and the rollback error.
                                        transaction.Rollback();
                                        LogInfo("Klaida vykdant transakciją (" + Path.GetFileName(encFile) + ") [line " + SQLEx.LineNumber.ToString() + "]: " + SQLEx.Message);
                                        bw.ReportProgress(0);
                                        SetInfo("Klaida! Sulyginimas neįvykdytas!");

                                        MessageBox.Show(
                                         "Klaida! Sulyginimas neįvykdytas!",
                                         Program.AppName,
                                         System.Windows.Forms.MessageBoxButtons.OK,
                                         System.Windows.Forms.MessageBoxIcon.Error
                                         );


                                    }
                                    catch (Exception ex)
                                    {
                                        LogInfo("Klaida vykdant transakciją (" + Path.GetFileName(encFile) + ") [line " + SQLEx.LineNumber.ToString() + "]: " + SQLEx.Message);
                                        bw.ReportProgress(0);
                                        SetInfo("Klaida! Sulyginimas neįvykdytas!");
                                        LogInfo(string.Format("Rollback Exception Type: {0}", ex.GetType()));
                                        LogInfo(string.Format("Message: {0}", ex.Message));

                                        MessageBox.Show(
                                         "Klaida! Sulyginimas neįvykdytas!",
                                         Program.AppName,
                                         System.Windows.Forms.MessageBoxButtons.OK,
                                         System.Windows.Forms.MessageBoxIcon.Error
                                         );
                                    }
                                    // The finally block still runs on this return, so after an
                                    // error the bar ends at the failing batch's share rather than
                                    // at the 0 set above.
                                    return ret;
                                }
                                finally
                                {
                                    //Report Progress
                                    bw.ReportProgress((int)Math.Round(100.0 / commandCount * count, 0));
                                    count++;
                                }

                            }
                        }

                        // Reached only when every batch ran without error, so the commit covers
                        // the whole file.
                        transaction.Commit();
                        bw.ReportProgress(100);
                        SetInfo("Baigtas lyginimo procesas");
                        ret = true;
                    }

                    LogInfo("---------------------------------------------------------------------------------------------");
                }
                catch (SqlException SQLEx)
                {
                    ret = false;
                    // Reached when opening the connection, starting the transaction or committing
                    // fails, since errors from single batches return earlier.
                    LogInfo("Klaida vykdant struktūrų lyginimą (" + Path.GetFileName(encFile) + ") [line " + SQLEx.LineNumber.ToString() + "]: " + SQLEx.Message);
                    bw.ReportProgress(0);
                    SetInfo("Klaida! Sulyginimas neįvykdytas!");

                    MessageBox.Show(
                     "Klaida! Sulyginimas neįvykdytas!",
                      Program.AppName,
                      System.Windows.Forms.MessageBoxButtons.OK,
                      System.Windows.Forms.MessageBoxIcon.Error
                     );

                    LogInfo("---------------------------------------------------------------------------------------------");

                    return ret;
                }
                catch (Exception ex)
                {
                    ret = false;
                    LogInfo("Klaida vykdant struktūrų lyginimą (" + Path.GetFileName(encFile) + "): " + ex.Message);
                    bw.ReportProgress(0);
                    SetInfo("Klaida! Sulyginimas neįvykdytas!");

                    MessageBox.Show(
                     "Klaida! Sulyginimas neįvykdytas!",
                      Program.AppName,
                      System.Windows.Forms.MessageBoxButtons.OK,
                      System.Windows.Forms.MessageBoxIcon.Error
                     );

                    LogInfo("---------------------------------------------------------------------------------------------");

                    return ret;
                }

                return ret;
            }
        }

        /// <summary>
        /// Receives messages the server sends without failing the batch, such as PRINT output, and
        /// adds each one to the log.
        /// </summary>
        void connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            LogInfo("Info message: " + e.Message);
        }

        /// <summary>
        /// Decrypts a file with Rijndael and returns its text as UTF-8. It returns true with the
        /// content, or false with an empty string after showing a message box.
        /// </summary>
        bool DecryptFile(string inputFile, out string outputDecFileContent)
        {
            bool ret = false;

            try
            {
                string publicKey = "CHANGEME";
                UnicodeEncoding UE = new UnicodeEncoding();
                // The key bytes are the UTF-16 encoding of the string. Their length must be a key
                // size Rijndael accepts, or CreateDecryptor throws into the catch below.
                byte[] key = UE.GetBytes(publicKey);

                FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                // The same bytes are passed as both key and IV. RijndaelManaged defaults to CBC
                // mode with PKCS7 padding, which is checked when the last block is read.
                CryptoStream cs = new CryptoStream(fsCrypt, RMCrypto.CreateDecryptor(key, key), CryptoStreamMode.Read);

                MemoryStream msOut = new MemoryStream();

                int data;

                // Reads one byte at a time until the decrypted stream ends, collecting the plain
                // bytes in memory.
                while ((data = cs.ReadByte()) != -1)
                    msOut.WriteByte((byte)data);

                byte[] decBytes = msOut.ToArray();

                string decFileContent = Encoding.UTF8.GetString(decBytes, 0, decBytes.Length);

                msOut.Close();
                cs.Close();
                fsCrypt.Close();

                outputDecFileContent = decFileContent;

                ret = true;


            }
            catch
            {
                outputDecFileContent = "";
                ret = false;
                MessageBox.Show("Decryption failed!", "Error");
            }

            return ret;
        }

        private void ReportProgress(int progressPercentage)
        {
            // The bar's Maximum is the default 100, so values must stay within 0 to 100. The
            // percentages computed in ExecScript stay in that range.
            this.tsProgressBar.Value = progressPercentage;
        }

        /// <summary>
        /// Always goes through Invoke, which also works on the UI thread, so callers on either
        /// thread can use it.
        /// </summary>
        private void SetInfo(string info)
        {
            this.Invoke(new MethodInvoker(delegate
            {
                this.tsslInfo.Text = info;
            }));
        }

        private void DisableControls(bool disable)
        {
            btnLyginti.Enabled = !disable;
            btnClose.Enabled = !disable;
            if (disable)
            {
                // The wait cursor is set through Cursor.Current, while the button states are what
                // actually block a second run or closing through the button.
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs off the UI thread; all UI updates in StartSchemaUpgrade go through Invoke or
        /// ReportProgress.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            StartSchemaUpgrade();
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so the
        /// bar can be set directly.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ReportProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Raised whether StartSchemaUpgrade finished, returned early or threw, so the buttons come
        /// back in each case.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            DisableControls(false);
        }

        private void btnClearInfo_Click(object sender, EventArgs e)
        {
            rtbxInfo.Text = "";
        }

        private void btnCopyInfoToClipboard_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(rtbxInfo.Text);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            MessageBox.Show(GetRSConsoleVersion());
        }
    }
}
