// SQL Server stand-in: rewrites the T-SQL text that the project sends into PostgreSQL SQL.
// String literals are left untouched; each pass works on the tokens outside them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    public static class TSql
    {
        private enum Kind { Literal, Word, Number, Space, Symbol }

        private sealed class Token
        {
            public Kind Kind;
            public string Text;
            public Token(Kind kind, string text) { Kind = kind; Text = text; }
            public bool Is(string word) { return Kind == Kind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }
            public bool IsSymbol(string symbol) { return Kind == Kind.Symbol && Text == symbol; }
        }

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
            {
                return sql;
            }
            sql = Words(sql);
            sql = SplitStatements(sql);
            sql = Top(sql);
            return Aliases(sql);
        }

        private static List<Token> Tokenize(string sql)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (c == '\'' || c == '"' || c == '[')
                {
                    char close = c == '[' ? ']' : c;
                    i++;
                    // Inside quotes a doubled quote is an escape and is skipped, but inside
                    // brackets the first ] always ends the name, so T-SQL's ]] escape is not
                    // honoured.
                    while (i < sql.Length && !(sql[i] == close && (i + 1 >= sql.Length || sql[i + 1] != close || c == '[')))
                    {
                        i += sql[i] == close ? 2 : 1;
                    }
                    i = Math.Min(i + 1, sql.Length);
                    string text = sql.Substring(start, i - start);
                    tokens.Add(c == '[' ? new Token(Kind.Word, "\"" + text.Substring(1, text.Length - 2).ToLowerInvariant() + "\"")
                                        : new Token(c == '\'' ? Kind.Literal : Kind.Word, text));
                }
                else if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    tokens.Add(new Token(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c))
                {
                    while (i < sql.Length && char.IsDigit(sql[i])) i++;
                    tokens.Add(new Token(Kind.Number, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@')
                {
                    i++;
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
                    string word = sql.Substring(start, i - start);
                    tokens.Add(new Token(Kind.Word, c == '@' ? word.ToLowerInvariant() : word));
                }
                else
                {
                    i++;
                    tokens.Add(new Token(Kind.Symbol, c.ToString()));
                }
            }
            return tokens;
        }

        private static string Join(IEnumerable<Token> tokens)
        {
            var sb = new StringBuilder();
            foreach (Token t in tokens) sb.Append(t.Text);
            return sb.ToString();
        }

        private static int NextSignificant(List<Token> tokens, int i)
        {
            i++;
            while (i < tokens.Count && tokens[i].Kind == Kind.Space) i++;
            return i;
        }

        /// <summary>
        /// [name], @Param, a number run into a keyword (5and), the unit word of
        /// datediff/dateadd/datepart and the type word of convert.
        /// </summary>
        private static string Words(string sql)
        {
            List<Token> tokens = Tokenize(sql);
            var result = new List<Token>();
            for (int i = 0; i < tokens.Count; i++)
            {
                Token t = tokens[i];
                result.Add(t);
                if (t.Kind == Kind.Number && i + 1 < tokens.Count && tokens[i + 1].Kind == Kind.Word)
                {
                    result.Add(new Token(Kind.Space, " "));
                }
                if (t.Is("datediff") || t.Is("dateadd") || t.Is("datepart") || t.Is("convert"))
                {
                    int open = NextSignificant(tokens, i);
                    if (open >= tokens.Count || !tokens[open].IsSymbol("(")) continue;
                    int first = NextSignificant(tokens, open);
                    int end = first;
                    int depth = 0;
                    while (end < tokens.Count && !(depth == 0 && (tokens[end].IsSymbol(",") || tokens[end].IsSymbol(")"))))
                    {
                        if (tokens[end].IsSymbol("(")) depth++;
                        if (tokens[end].IsSymbol(")")) depth--;
                        end++;
                    }
                    if (first >= tokens.Count || tokens[first].Kind != Kind.Word || end >= tokens.Count || !tokens[end].IsSymbol(",")) continue;
                    result.AddRange(tokens.Skip(i + 1).Take(first - i - 1));
                    result.Add(new Token(Kind.Literal, "'" + Join(tokens.Skip(first).Take(end - first)).Trim().ToLowerInvariant() + "'"));
                    i = end - 1;
                }
            }
            return Join(result);
        }

        /// <summary>
        /// Two statements with no ';' between them: a ';' before insert/update/delete.
        /// </summary>
        private static string SplitStatements(string sql)
        {
            List<Token> tokens = Tokenize(sql);
            var result = new List<Token>();
            Token previous = null;
            int depth = 0;
            foreach (Token t in tokens)
            {
                if (t.IsSymbol("(")) depth++;
                if (t.IsSymbol(")")) depth--;
                // Only insert, update and delete start a new statement here; SQL Server also
                // accepts other statements, such as a second select, with no ';' between.
                if (depth == 0 && previous != null && !previous.IsSymbol(";") && (t.Is("insert") || t.Is("update") || t.Is("delete")))
                {
                    result.Add(new Token(Kind.Symbol, ";"));
                }
                result.Add(t);
                if (t.Kind != Kind.Space) previous = t;
            }
            return Join(result);
        }

        /// <summary>
        /// The end of the select that starts at index start: a union, a ';' or a ')' at its level, or the end.
        /// </summary>
        private static int EndOfSelect(List<Token> tokens, int start, params string[] stopWords)
        {
            int depth = 0;
            for (int i = start + 1; i < tokens.Count; i++)
            {
                Token t = tokens[i];
                if (t.IsSymbol("(")) depth++;
                else if (t.IsSymbol(")") && --depth < 0) return i;
                else if (depth == 0 && (t.IsSymbol(";") || t.Is("union") || stopWords.Any(t.Is))) return i;
            }
            return tokens.Count;
        }

        /// <summary>
        /// select top N ... becomes (select ... limit N), also inside a union.
        /// </summary>
        private static string Top(string sql)
        {
            while (true)
            {
                List<Token> tokens = Tokenize(sql);
                int select = -1, top = -1, number = -1;
                for (int i = 0; i < tokens.Count && select < 0; i++)
                {
                    if (!tokens[i].Is("select")) continue;
                    top = NextSignificant(tokens, i);
                    if (top >= tokens.Count || !tokens[top].Is("top")) continue;
                    number = NextSignificant(tokens, top);
                    // Only a bare number after top is rewritten; top (N) and top @n are left as
                    // written, though SQL Server accepts both.
                    if (number < tokens.Count && tokens[number].Kind == Kind.Number) select = i;
                }
                if (select < 0) return sql;
                int end = EndOfSelect(tokens, select);
                var result = new List<Token>(tokens.Take(select));
                result.Add(new Token(Kind.Symbol, "("));
                result.Add(tokens[select]);
                result.AddRange(tokens.Skip(number + 1).Take(end - number - 1));
                result.Add(new Token(Kind.Word, " limit " + tokens[number].Text + ")"));
                result.AddRange(tokens.Skip(end));
                sql = Join(result);
            }
        }

        /// <summary>
        /// alias=expr in a select list becomes expr as alias.
        /// </summary>
        private static string Aliases(string sql)
        {
            List<Token> tokens = Tokenize(sql);
            var moves = new Dictionary<int, int>();
            for (int i = 0; i < tokens.Count; i++)
            {
                if (!tokens[i].Is("select")) continue;
                int end = EndOfSelect(tokens, i, "from", "into", "where");
                int itemStart = i + 1;
                int depth = 0;
                for (int j = i + 1; j <= end; j++)
                {
                    if (j < end && tokens[j].IsSymbol("(")) depth++;
                    if (j < end && tokens[j].IsSymbol(")")) depth--;
                    if (j < end && !(depth == 0 && tokens[j].IsSymbol(","))) continue;
                    int name = NextSignificant(tokens, itemStart - 1);
                    int eq = NextSignificant(tokens, name);
                    if (name < j && tokens[name].Kind == Kind.Word && !tokens[name].Is("distinct") && eq < j
                        && tokens[eq].IsSymbol("=") && !(eq + 1 < tokens.Count && tokens[eq + 1].IsSymbol("=")))
                    {
                        int last = j - 1;
                        while (last > eq && tokens[last].Kind == Kind.Space) last--;
                        moves[name] = eq;
                        tokens[last] = new Token(tokens[last].Kind, tokens[last].Text + " as " + tokens[name].Text);
                    }
                    itemStart = j + 1;
                }
            }
            var result = new List<Token>();
            for (int i = 0; i < tokens.Count; i++)
            {
                if (moves.TryGetValue(i, out int eq))
                {
                    i = eq;
                    continue;
                }
                result.Add(tokens[i]);
            }
            return Join(result);
        }
    }
}
