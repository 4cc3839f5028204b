// Part of the SQL Server stand-in: rewrites the T-SQL forms that the library sends and SQLite
// doesn't take as they are.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class TSql
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase;
        private static readonly Regex From = new Regex(@"\G\bFROM\b", Options);

        public static List<string> Translate(string sql)
        {
            // The schema: identity keys and case-insensitive text, as SQL Server's default collation.
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
            sql = Regex.Replace(sql, @"\bNVARCHAR\s*\(\s*MAX\s*\)", "NVARCHAR COLLATE NOCASE", Options);
            // INSERT ... VALUES(...) SELECT CAST(scope_identity() AS int): two statements.
            sql = Regex.Replace(sql, @"\)\s*SELECT\s+CAST\s*\(\s*scope_identity\s*\(\s*\)", ");SELECT CAST(last_insert_rowid()", Options);
            // cast(@d as date): the day at midnight, in the stored form.
            sql = Regex.Replace(sql, @"\bcast\s*\(\s*(@\w+)\s+as\s+date\s*\)", "(substr($1, 1, 10) || ' 00:00:00')", Options);
            // '%' + x + '%': + next to a string is concatenation.
            sql = Regex.Replace(sql, @"('[^']*')\s*\+", "$1 ||");
            sql = Regex.Replace(sql, @"\+\s*('[^']*')", "|| $1");
            return Split(sql).Select(s => AliasQualifiedColumns(Top(s.Trim()))).Where(s => s != "").ToList();
        }

        public static IEnumerable<string> ParameterNames(string sql)
        {
            return Regex.Matches(sql, @"@\w+").Select(m => m.Value);
        }

        // Splits on semicolons outside string literals.
        private static List<string> Split(string sql)
        {
            List<string> statements = new List<string>();
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '\'')
                {
                    quoted = !quoted;
                }
                else if (sql[i] == ';' && !quoted)
                {
                    statements.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            statements.Add(sql.Substring(start));
            return statements;
        }

        // SELECT TOP 1 / TOP(1) / TOP (@n) ...: LIMIT at the end.
        private static string Top(string sql)
        {
            Match m = Regex.Match(sql, @"^SELECT\s+TOP\s*(?:\(\s*(@?\w+)\s*\)|(\d+))\s+", Options);
            if (!m.Success)
            {
                return sql;
            }
            return "SELECT " + sql.Substring(m.Length) + " LIMIT " + m.Groups[1].Value + m.Groups[2].Value;
        }

        // SQL Server binds ORDER BY fldId to the select list's tblX.fldId; SQLite needs it named.
        private static string AliasQualifiedColumns(string sql)
        {
            StringBuilder result = new StringBuilder();
            int done = 0;
            foreach (Match select in Regex.Matches(sql, @"\bSELECT\b", Options))
            {
                int start = select.Index + select.Length;
                if (start < done)
                {
                    continue;
                }
                List<int> commas = new List<int> { start };
                int depth = 0;
                int end = start;
                for (; end < sql.Length; end++)
                {
                    char c = sql[end];
                    if (c == '(') depth++;
                    else if (c == ')' && --depth < 0) break;
                    else if (c == ',' && depth == 0) commas.Add(end + 1);
                    else if (depth == 0 && From.IsMatch(sql, end)) break;
                }
                result.Append(sql, done, start - done);
                commas.Add(end + 1);
                for (int i = 0; i + 1 < commas.Count; i++)
                {
                    string item = sql.Substring(commas[i], commas[i + 1] - 1 - commas[i]);
                    Match column = Regex.Match(item, @"^(\s*\w+\.(\w+))(\s*)$");
                    result.Append(column.Success ? column.Groups[1].Value + " AS " + column.Groups[2].Value + column.Groups[3].Value : item);
                    if (i + 2 < commas.Count)
                    {
                        result.Append(',');
                    }
                }
                done = end;
            }
            return result.Append(sql, done, sql.Length - done).ToString();
        }
    }
}
