/*
 * Drives the comparison form through its controls as a user would: encrypted scripts go into the
 * start-up folder, and results are read back from the log, the recorded boxes and the database
 * over SqlClient. Each test starts and ends with no *.enc files in that folder. A background
 * thread records and closes every window other than the form, so a modal box never blocks a test.
 * Tests change static settings, shared files and database objects, so parallel runs are switched
 * off, and renamed tables or replaced functions are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using PragmaSQL_STRLyginimas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // The form as Program creates it, its *.enc files where it looks for them; the database is the SQL Server stand-in.
    public class FLyginimasTests : IDisposable
    {
        /// <summary>
        /// Shared by all tests; Dispose removes only *.enc files, so a test must delete any other
        /// file it makes here.
        /// </summary>
        static readonly string Dir = Application.StartupPath;
        /// <summary>
        /// Filled by the closer thread under a lock, with one "title: text" entry per closed
        /// window.
        /// </summary>
        readonly List<string> boxes = new List<string>();
        readonly Thread closer;
        /// <summary>
        /// volatile so that the closer thread sees Dispose's stop request on its next pass.
        /// </summary>
        volatile bool done;

        public FLyginimasTests()
        {
            // Sets the connection and debug flag that both the form and the Sql helper read from
            // GlbSettings.
            Program.ReadSettings();
            // Removes files left by an earlier test, so the form lists only what this test writes.
            Array.ForEach(Directory.GetFiles(Dir, "*.enc"), File.Delete);
            closer = new Thread(CloseBoxes) { IsBackground = true };
            closer.Start();
        }

        public void Dispose()
        {
            done = true;
            // Join waits out the closer's current pass, so no window is recorded after this point.
            closer.Join();
            // DebugMode is static and lives across tests, so a test that sets it would otherwise
            // affect the next one.
            GlbSettings.DebugMode = false;
            Array.ForEach(Directory.GetFiles(Dir, "*.enc"), File.Delete);
        }

        // Every message box or FMsg that opens is written down and closed.
        void CloseBoxes()
        {
            while (!done)
            {
                // Polls every 50 ms on its own thread, so a modal box shown on the UI thread does
                // not block the test.
                Thread.Sleep(50);
                try
                {
                    // OpenForms may change while this thread reads it, which throws
                    // InvalidOperationException; the pass is dropped and retried 50 ms later.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => !(f is FLyginimas)).ToList())
                    {
                        // A box with a private msgbox_text field is recorded by that field, and
                        // any other form by its tbxMsg control, which FMsg has.
                        FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        lock (boxes)
                            boxes.Add(box.Text + ": " + (text != null ? text.GetValue(box) : box.Controls["tbxMsg"].Text));
                        // Invoke runs Close on the box's own thread and waits, so a closed box is
                        // not found again on the next pass.
                        box.Invoke(new Action(box.Close));
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        static FLyginimas Open()
        {
            FLyginimas form = new FLyginimas();
            form.Show();
            // Pumps the messages that Show queued, so the start-up log is filled before the test
            // reads it.
            Application.DoEvents();
            return form;
        }

        static T Get<T>(Form form, string name) where T : Control
        {
            // Searches child controls at any depth; a name that is not found throws
            // IndexOutOfRangeException at [0].
            return (T)form.Controls.Find(name, true)[0];
        }

        static string Log(Form form)
        {
            return Get<RichTextBox>(form, "rtbxInfo").Text;
        }

        // Presses "Paleisti lyginimą" and waits until the run has ended.
        static void Run(Form form)
        {
            Button run = Get<Button>(form, "btnLyginti");
            run.PerformClick();
            // The button stays disabled while a run lasts, so messages are pumped for up to 60
            // seconds until it is enabled again; if the run already ended within PerformClick, the
            // loop is skipped.
            for (DateTime end = DateTime.Now.AddSeconds(60); !run.Enabled && DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            Application.DoEvents();
            Assert.True(run.Enabled, "the run did not end");
        }

        static int Progress(Form form)
        {
            return ((ToolStripProgressBar)Get<StatusStrip>(form, "statusStrip1").Items["tsProgressBar"]).Value;
        }

        // Writes a file of the *.enc format, encrypted as DecryptFile decrypts it.
        static void Enc(string name, string sql)
        {
            // The key string's UTF-16 bytes (8 characters, 16 bytes) serve as both key and IV: an
            // AES-128 key, and an IV matching Rijndael's default 128-bit block.
            byte[] key = new UnicodeEncoding().GetBytes("CHANGEME");
            byte[] plain = Encoding.UTF8.GetBytes(sql);
            // Disposing the CryptoStream writes the final padded block and closes the file.
            using (RijndaelManaged rm = new RijndaelManaged())
            using (CryptoStream cs = new CryptoStream(File.Create(Path.Combine(Dir, name)), rm.CreateEncryptor(key, key), CryptoStreamMode.Write))
                cs.Write(plain, 0, plain.Length);
        }

        static object Sql(string sql)
        {
            // Opens a new connection for each call, apart from the form's transactions;
            // ExecuteScalar gives the first column of the first row, or null when there is no row.
            using (SqlConnection connection = new SqlConnection(GlbSettings.SqlConn.ConnectionString))
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        static bool TableExists(string name)
        {
            // PostgreSQL stores unquoted names in lower case, so tests pass lower-case names here.
            return Convert.ToInt32(Sql("SELECT count(*) FROM pg_tables WHERE tablename = '" + name + "'")) == 1;
        }

        [Fact]
        public void StartListsEncFilesSortedAndChecked()
        {
            // Files are written out of order, with a .sql file among them; only the .enc ones are
            // expected, sorted by name and all checked.
            foreach (string name in new[] { "C_3.enc", "A_1.enc", "B_2.enc" })
                File.WriteAllText(Path.Combine(Dir, name), "");
            File.WriteAllText(Path.Combine(Dir, "D_4.sql"), "");

            using (FLyginimas form = Open())
            {
                CheckedListBox files = Get<CheckedListBox>(form, "clbxSTRFiles");
                Assert.Equal(new[] { "A_1.enc", "B_2.enc", "C_3.enc" }, files.Items.Cast<string>());
                Assert.Equal(3, files.CheckedItems.Count);
                Assert.Equal(Dir, Get<TextBox>(form, "tbxSTRFilePath").Text);
                Assert.Equal("", Log(form));
            }
            // Dispose removes only *.enc files, so the .sql file is deleted here.
            File.Delete(Path.Combine(Dir, "D_4.sql"));
        }

        [Fact]
        public void RunWithNothingCheckedStartsNothing()
        {
            Enc("A_1.enc", "CREATE TABLE t_unchecked (id int);");
            using (FLyginimas form = Open())
            {
                // Unchecks the only listed file, so the run has nothing to execute and the table
                // must stay absent.
                Get<CheckedListBox>(form, "clbxSTRFiles").SetItemChecked(0, false);
                Run(form);
                Assert.EndsWith(" : Nėra lyginimo failų arba jie nepasirinkti\n", Log(form));
                Assert.DoesNotContain("Vykdoma", Log(form));
            }
            Assert.False(TableExists("t_unchecked"));
        }

        [Fact]
        public void LogButtonsCopyClearAndClose()
        {
            // Not in a using block, because the close button is expected to dispose the form
            // itself.
            FLyginimas form = Open();
            Run(form);
            string log = Log(form);
            Assert.NotEqual("", log);

            Get<Button>(form, "btnCopyInfoToClipboard").PerformClick();
            Assert.Equal(log, Clipboard.GetText());
            Get<Button>(form, "btnClearInfo").PerformClick();
            Assert.Equal("", Log(form));
            Get<Button>(form, "btnClose").PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void StartLogsVersionRowsWithAndWithoutPataisymuVersija()
        {
            // One file of each prefix is expected to make the start-up log show both version
            // blocks.
            File.WriteAllText(Path.Combine(Dir, "S40_1.enc"), "");
            File.WriteAllText(Path.Combine(Dir, "SPA_1.enc"), "");
            using (FLyginimas form = Open())
            {
                Assert.Equal("-- Pragma 4.0 --\nKam: 1\nDVersija: 4.0.120\nDVersijaP: 4.0.120.3\nPakeitVersija: 57\nPataisymų versija: 12\n" +
                    "-- Pragma PA --\nVersija: 2.4.1\nPakeitimai: 31\nPataisymų versija: 5\n", Log(form));
            }

            // With the column renamed, the expected 4.0 block loses its row while the PA block
            // shows "-"; the finally block puts the columns back.
            Sql("ALTER TABLE dbo.BP RENAME PataisymuVersija TO Kita; ALTER TABLE dbo.BPPA RENAME PataisymuVersija TO Kita");
            try
            {
                using (FLyginimas form = Open())
                {
                    Assert.Equal("-- Pragma 4.0 --\nKam: 1\nDVersija: 4.0.120\nDVersijaP: 4.0.120.3\nPakeitVersija: 57\n" +
                        "-- Pragma PA --\nVersija: 2.4.1\nPakeitimai: 31\nPataisymų versija: -\n", Log(form));
                }
            }
            finally
            {
                Sql("ALTER TABLE dbo.BP RENAME Kita TO PataisymuVersija; ALTER TABLE dbo.BPPA RENAME Kita TO PataisymuVersija");
            }
            Assert.Empty(boxes);
        }

        [Fact]
        public void StartWithoutBppaShowsError()
        {
            File.WriteAllText(Path.Combine(Dir, "SPA_1.enc"), "");
            Sql("ALTER TABLE dbo.BPPA RENAME TO BPPA_kita");
            try
            {
                using (FLyginimas form = Open())
                    Assert.Equal("", Log(form));
            }
            finally
            {
                Sql("ALTER TABLE dbo.BPPA_kita RENAME TO BPPA");
            }
            // PostgreSQL folds the unquoted dbo.BPPA to lower case, hence "dbo.bppa" in the
            // expected error text.
            Assert.StartsWith(Program.AppName + ": Klaida tikrinant BP: relation \"dbo.bppa\" does not exist", Assert.Single(boxes));
        }

        [Fact]
        public void RunExecutesCheckedFilesInOrderAndCommits()
        {
            // Written in order 2, 1, 3. S40_2's foreign key needs t_run_a from S40_1, so its
            // success shows that the files ran in sorted order.
            Enc("S40_2.enc", "DROP TABLE IF EXISTS t_run_b;\nGO\nCREATE TABLE t_run_b (id int REFERENCES t_run_a);\nINSERT INTO t_run_b VALUES (1);\nGO\n");
            Enc("S40_1.enc", "DROP TABLE IF EXISTS t_run_b, t_run_a;\nGO\nCREATE TABLE t_run_a (id int PRIMARY KEY, name nvarchar(20));\nGO\n" +
                "INSERT INTO t_run_a VALUES (1, 'vienas');\nDO $$ BEGIN RAISE NOTICE 'Sukurta lentelė'; END $$;\n");
            Enc("S40_3.enc", "CREATE TABLE t_run_c (id int);");
            using (FLyginimas form = Open())
            {
                // After sorting, index 2 is S40_3, so t_run_c must not be created.
                Get<CheckedListBox>(form, "clbxSTRFiles").SetItemChecked(2, false);
                Run(form);
                string log = Log(form);
                // Splitting on a text and subtracting one counts how often it occurs; each of
                // these lines is expected twice.
                Assert.Equal(2, log.Split(new[] { "Pragma 4.0 iMAS versija: 2.1.0.0" }, StringSplitOptions.None).Length - 1);
                Assert.Equal(2, log.Split(new[] { "PragmaExtensions.exe versija: 3.0.5.0" }, StringSplitOptions.None).Length - 1);
                Assert.Equal(2, log.Split(new[] { "-- Pragma 4.0 --" }, StringSplitOptions.None).Length - 1);
                Assert.Contains(" : Vykdoma S40_1.enc struktūros lyginimo failas\n", log);
                // S40_1 has two GO lines and so three commands; the INSERT and the DO block
                // together make the third.
                Assert.Contains(" : Komanda 3 iš 3 įvykdyta\n", log);
                Assert.Contains(" : Info message: Sukurta lentelė\n", log);
                Assert.True(log.IndexOf("S40_1.enc") < log.IndexOf("S40_2.enc"));
                Assert.DoesNotContain("S40_3.enc struktūros", log);
                Assert.Equal(100, Progress(form));
            }
            // Read over a separate connection, so the join finds the row only if both files
            // committed.
            Assert.Equal("vienas", Sql("SELECT name FROM t_run_a JOIN t_run_b USING (id)"));
            Assert.False(TableExists("t_run_c"));
            Assert.Empty(boxes);
        }

        [Fact]
        public void SkipMessageRollsBackTheFileAndGoesOn()
        {
            Enc("S40_1.enc", "DROP TABLE IF EXISTS t_skip;\nCREATE TABLE t_skip (id int);\nGO\nDO $$ BEGIN RAISE EXCEPTION 'Praleidimo pranešimas: jau įdiegta'; END $$;\nGO\nCREATE TABLE t_skip_after (id int);");
            Enc("S40_2.enc", "DROP TABLE IF EXISTS t_skip_next;\nCREATE TABLE t_skip_next (id int);");
            // The file drops and recreates this table, then raises the skip message in its second
            // command. The column kita surviving shows that its first command was rolled back, and
            // t_skip_after shows that nothing after the raise ran.
            Sql("DROP TABLE IF EXISTS t_skip; CREATE TABLE t_skip (kita int)");
            using (FLyginimas form = Open())
            {
                Run(form);
                Assert.Contains(" : Failas S40_1.enc yra praleidžiamas (Praleidimo pranešimas: jau įdiegta", Log(form));
                Assert.Contains(" : Vykdoma S40_2.enc struktūros lyginimo failas\n", Log(form));
            }
            Assert.Equal("kita", Sql("SELECT column_name FROM information_schema.columns WHERE table_name = 't_skip'"));
            Assert.False(TableExists("t_skip_after"));
            Assert.True(TableExists("t_skip_next"));
            Assert.Empty(boxes);
        }

        [Fact]
        public void ErrorRollsBackTheFileAndStopsTheRun()
        {
            Enc("S40_1.enc", "DROP TABLE IF EXISTS t_err;\nCREATE TABLE t_err (id int);\nGO\nSELECT 1;\nSELECT *\n  FROM nera_lenteles;\nGO\n");
            Enc("S40_2.enc", "CREATE TABLE t_err_next (id int);");
            // Dropped first, so its absence after the run shows that the first command's CREATE
            // was rolled back.
            Sql("DROP TABLE IF EXISTS t_err");
            using (FLyginimas form = Open())
            {
                Run(form);
                Assert.Contains(" : Klaida vykdant transakciją (S40_1.enc) [line 4]: relation \"nera_lenteles\" does not exist\n", Log(form));
                Assert.Contains(" : Lyginimo procesas nutrauktas\n", Log(form));
                Assert.DoesNotContain("S40_2.enc", Log(form));
                // A run that stops is expected to leave the progress bar at 0.
                Assert.Equal(0, Progress(form));
            }
            Assert.False(TableExists("t_err"));
            Assert.False(TableExists("t_err_next"));
            Assert.Equal(Program.AppName + ": Klaida! Sulyginimas neįvykdytas!", Assert.Single(boxes));
        }

        [Fact]
        public void FileNotInEncFormatStopsTheRun()
        {
            // Plain text under an .enc name cannot be decrypted, so the run is expected to stop
            // with one box before S40_2 runs.
            File.WriteAllText(Path.Combine(Dir, "S40_1.enc"), "CREATE TABLE t_plain (id int);");
            Enc("S40_2.enc", "CREATE TABLE t_plain_next (id int);");
            using (FLyginimas form = Open())
            {
                Run(form);
                Assert.Contains(" : Lyginimo procesas nutrauktas\n", Log(form));
            }
            Assert.False(TableExists("t_plain_next"));
            Assert.Equal("Error: Decryption failed!", Assert.Single(boxes));
        }

        [Fact]
        public void ChangedVersionIsNamedInAWarning()
        {
            Enc("S40_1.enc", "CREATE OR REPLACE FUNCTION dbo.IMASVersija(OUT T varchar) LANGUAGE sql AS $f$ SELECT '2.2.0.0'::varchar $f$;");
            try
            {
                using (FLyginimas form = Open())
                {
                    Run(form);
                    Assert.Contains(" : Pragma 4.0 iMAS versija: 2.2.0.0\n", Log(form));
                }
            }
            finally
            {
                Sql("CREATE OR REPLACE FUNCTION dbo.IMASVersija(OUT T varchar) LANGUAGE sql AS $f$ SELECT '2.1.0.0'::varchar $f$");
            }
            // The warning names the old and the new version; the log line checked above shows that
            // the new one was read after the run.
            Assert.StartsWith(Program.AppName + ": Keitėsi Pragma 4.0 iMAS versija iš: 2.1.0.0 į:2.2.0.0", Assert.Single(boxes));
        }

        [Fact]
        public void DebugModeShowsTheFailedCommand()
        {
            Enc("S40_1.enc", "SELECT 1;\nGO\nSELECT * FROM nera_lenteles;\n");
            // Reset to false in Dispose.
            GlbSettings.DebugMode = true;
            using (FLyginimas form = Open())
                Run(form);
            // Boxes are expected in this order: the failing command's text, which begins with the
            // newline after GO, and then the error.
            Assert.Equal(new[] { Program.AppName + ": \nSELECT * FROM nera_lenteles;\n", Program.AppName + ": Klaida! Sulyginimas neįvykdytas!" }, boxes);
        }
    }
}
