-- SQL Server stand-in: SQL Server's built-ins that the project's T-SQL calls, defined in
-- PostgreSQL, and SQL Server's Excel data source (OPENROWSET) handed on to openpyxl.

-- Marks a procedure parameter that carries T-SQL text: the provider rewrites its value.
create domain tsql as text;

create function isnull(anycompatible, anycompatible) returns anycompatible
    language sql immutable as 'select coalesce($1, $2)';

create function getdate() returns timestamp
    language sql stable as 'select localtimestamp';

create function len(text) returns int
    language sql immutable as 'select length(rtrim($1))';

create function scope_identity() returns bigint
    language sql volatile as 'select lastval()';

-- datediff counts the boundaries of the unit between the two dates, as SQL Server does.
create function datediff(unit text, startdate timestamp, enddate timestamp) returns int
    language sql immutable as $$
    select case lower(unit)
        when 'year' then extract(year from enddate) - extract(year from startdate)
        when 'day' then enddate::date - startdate::date
    end::int
$$;

create function dateadd(unit text, number int, date timestamp) returns timestamp
    language sql immutable as $$ select date + (number || ' ' || unit)::interval $$;

create function dateadd(unit text, number int, date text) returns timestamp
    language sql immutable as $$ select dateadd(unit, number, date::timestamp) $$;

-- weekday counts from Sunday = 1 (SQL Server's default DATEFIRST 7).
create function datepart(unit text, date timestamp) returns int
    language sql immutable as $$
    select case lower(unit) when 'weekday' then extract(dow from date) + 1 end::int
$$;

-- convert(varchar(n), date, style): style 112 is yyyymmdd, 120 is yyyy-mm-dd hh:mi:ss.
create function convert(type text, value timestamp, style int) returns text
    language sql immutable as $$
    select left(case style when 112 then to_char(value, 'YYYYMMDD')
                           when 120 then to_char(value, 'YYYY-MM-DD HH24:MI:SS') end,
                coalesce(substring(type from '\((\d+)\)')::int, 30))
$$;

-- + joins text; text - int and text > int convert the text to a number; int LIKE text converts the
-- number to text; timestamp + int adds days.
create function tsql_concat(text, text) returns text language sql immutable as 'select $1 || $2';
create operator + (leftarg = text, rightarg = text, function = tsql_concat);
create function tsql_minus(text, int) returns int language sql immutable as 'select $1::int - $2';
create operator - (leftarg = text, rightarg = int, function = tsql_minus);
create function tsql_greater(text, int) returns boolean language sql immutable as 'select $1::int > $2';
create operator > (leftarg = text, rightarg = int, function = tsql_greater);
create function tsql_like(int, text) returns boolean language sql immutable as 'select $1::text like $2';
create operator ~~ (leftarg = int, rightarg = text, function = tsql_like);
create function tsql_add_days(timestamp, int) returns timestamp language sql immutable as 'select $1 + $2 * interval ''1 day''';
create operator + (leftarg = timestamp, rightarg = int, function = tsql_add_days);

-- OPENROWSET's Excel source: each row of the sheet as a json object, keyed by the header row.
create extension if not exists plpython3u;
create function openrowset_excel(path text, sheet text) returns setof jsonb
    language plpython3u as $$
import json
import openpyxl
book = openpyxl.load_workbook(path, read_only=True, data_only=True)
rows = book[sheet].iter_rows(values_only=True)
header = [str(name) for name in next(rows)]
for row in rows:
    if any(value is not None for value in row):
        yield json.dumps({name: None if value is None else str(value) for name, value in zip(header, row)})
$$;
