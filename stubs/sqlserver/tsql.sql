-- Stand-in for SQL Server: what the form's own fixed T-SQL queries need from PostgreSQL.
CREATE EXTENSION IF NOT EXISTS citext;
CREATE FUNCTION isnull(anyelement, anyelement) RETURNS anyelement LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
CREATE FUNCTION object_id(text) RETURNS int LANGUAGE sql STABLE AS 'SELECT to_regclass($1)::oid::int';
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE SCHEMA sys;
CREATE VIEW sys.columns AS SELECT attname::citext AS name, attrelid::int AS object_id FROM pg_attribute WHERE attnum > 0 AND NOT attisdropped;
