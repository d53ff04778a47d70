// Stand-in for the Pixel Crushers Dialogue System (PixelCrushers.DialogueSystem): the Lua Variable[] table
// and an evaluator for the plain conditions and scripts entries carry (no Lua interpreter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        // Lua values: null (nil), bool, double, string.
        internal static readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public static void SetVariable(string variable, object value)
        {
            if (variable == null)
            {
                return;
            }
            value = Lua.ToLuaValue(value);
            if (value == null)
            {
                variables.Remove(variable);
            }
            else
            {
                variables[variable] = value;
            }
        }

        public static Lua.Result GetVariable(string variable)
        {
            object value = null;
            if (variable != null)
            {
                variables.TryGetValue(variable, out value);
            }
            return new Lua.Result(value);
        }
    }

    public static class Lua
    {
        public struct Result
        {
            private readonly object _value;

            public Result(object value)
            {
                _value = value;
            }
            public object value => _value;

            public string asString
            {
                get
                {
                    if (_value == null)
                    {
                        return "nil";
                    }
                    if (_value is bool b)
                    {
                        return b ? "true" : "false";
                    }
                    if (_value is double d)
                    {
                        return d.ToString(CultureInfo.InvariantCulture);
                    }
                    return _value.ToString();
                }
            }

            public float asFloat
            {
                get
                {
                    if (_value is double d)
                    {
                        return (float)d;
                    }
                    if (_value is string s && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f))
                    {
                        return f;
                    }
                    return 0f;
                }
            }

            public int asInt => (int)asFloat;

            public bool asBool
            {
                get
                {
                    if (_value is bool b)
                    {
                        return b;
                    }
                    return _value is string s && string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                }
            }

            public override string ToString()
            {
                return asString;
            }
        }

        public static readonly Result noResult = new Result(null);

        internal static object ToLuaValue(object value)
        {
            switch (value)
            {
                case null: return null;
                case bool b: return b;
                case string s: return s;
                case int i: return (double)i;
                case float f: return (double)f;
                case double d: return d;
                case long l: return (double)l;
                case uint u: return (double)u;
                default: return value.ToString();
            }
        }

        // Runs assignments `Variable["x"] = <expression>`, separated by ';' or new lines.
        public static Result Run(string luaCode)
        {
            if (string.IsNullOrWhiteSpace(luaCode))
            {
                return noResult;
            }
            try
            {
                var parser = new Parser(luaCode);
                parser.RunStatements();
            }
            catch (FormatException)
            {
                Debug.LogWarning("Dialogue System stand-in has no Lua interpreter; skipped: " + luaCode);
            }
            // In this stub, Run only executes `Variable["x"] = expression` assignments and always
            // returns noResult. The Dialogue System's Lua.Run hands the code to its Lua
            // interpreter and returns the value of a `return` statement, such as `Lua.Run("return
            // Variable['x']")`.
            return noResult;
        }

        // Evaluates a condition over Variable["x"], literals, comparisons, + -, and/or/not. Empty is true.
        public static bool IsTrue(string luaCondition)
        {
            if (string.IsNullOrWhiteSpace(luaCondition))
            {
                return true;
            }
            try
            {
                var parser = new Parser(luaCondition);
                object value = parser.EvaluateAll();
                return value != null && !(value is bool b && !b);
            }
            catch (FormatException)
            {
                // In this stub, a condition outside the parser's small subset (for example one
                // that calls a function or uses `..`, `*` or `/`) is logged and taken as true. The
                // Dialogue System evaluates any such condition with its Lua interpreter.
                Debug.LogWarning("Dialogue System stand-in has no Lua interpreter; condition taken as true: " + luaCondition);
                return true;
            }
        }

        private class Parser
        {
            private readonly List<string> _tokens = new List<string>();
            private int _pos;

            public Parser(string code)
            {
                Tokenize(code);
            }

            private void Tokenize(string code)
            {
                int i = 0;
                while (i < code.Length)
                {
                    char c = code[i];
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                    }
                    else if (c == '"' || c == '\'')
                    {
                        var sb = new StringBuilder("\"");
                        i++;
                        while (i < code.Length && code[i] != c)
                        {
                            if (code[i] == '\\' && i + 1 < code.Length)
                            {
                                i++;
                            }
                            sb.Append(code[i++]);
                        }
                        if (i >= code.Length)
                        {
                            throw new FormatException();
                        }
                        i++;
                        _tokens.Add(sb.ToString());
                    }
                    else if (char.IsDigit(c) || (c == '.' && i + 1 < code.Length && char.IsDigit(code[i + 1])))
                    {
                        int start = i;
                        while (i < code.Length && (char.IsDigit(code[i]) || code[i] == '.'))
                        {
                            i++;
                        }
                        _tokens.Add(code.Substring(start, i - start));
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        int start = i;
                        while (i < code.Length && (char.IsLetterOrDigit(code[i]) || code[i] == '_'))
                        {
                            i++;
                        }
                        _tokens.Add(code.Substring(start, i - start));
                    }
                    else if (i + 1 < code.Length && (code.Substring(i, 2) == "==" || code.Substring(i, 2) == "~=" || code.Substring(i, 2) == "<=" || code.Substring(i, 2) == ">="))
                    {
                        _tokens.Add(code.Substring(i, 2));
                        i += 2;
                    }
                    else if ("[]()<>=+-;".IndexOf(c) >= 0)
                    {
                        _tokens.Add(c.ToString());
                        i++;
                    }
                    else
                    {
                        throw new FormatException();
                    }
                }
            }

            private string Peek => _pos < _tokens.Count ? _tokens[_pos] : null;

            private string Next()
            {
                if (_pos >= _tokens.Count)
                {
                    throw new FormatException();
                }
                return _tokens[_pos++];
            }

            private void Expect(string token)
            {
                if (Next() != token)
                {
                    throw new FormatException();
                }
            }

            public object EvaluateAll()
            {
                object value = Or();
                if (Peek != null)
                {
                    throw new FormatException();
                }
                return value;
            }

            public void RunStatements()
            {
                while (Peek != null)
                {
                    if (Peek == ";")
                    {
                        _pos++;
                        continue;
                    }
                    string name = VariableName();
                    Expect("=");
                    DialogueLua.SetVariable(name, Or());
                }
            }

            private string VariableName()
            {
                Expect("Variable");
                Expect("[");
                string key = Next();
                if (!key.StartsWith("\""))
                {
                    throw new FormatException();
                }
                Expect("]");
                return key.Substring(1);
            }

            private static bool Truthy(object v)
            {
                return v != null && !(v is bool b && !b);
            }

            private object Or()
            {
                object left = And();
                while (Peek == "or")
                {
                    _pos++;
                    object right = And();
                    left = Truthy(left) ? left : right;
                }
                return left;
            }

            private object And()
            {
                object left = Not();
                while (Peek == "and")
                {
                    _pos++;
                    object right = Not();
                    left = Truthy(left) ? right : left;
                }
                return left;
            }

            private object Not()
            {
                if (Peek == "not")
                {
                    _pos++;
                    return !Truthy(Not());
                }
                return Compare();
            }

            private object Compare()
            {
                object left = Sum();
                string op = Peek;
                if (op != "==" && op != "~=" && op != "<" && op != ">" && op != "<=" && op != ">=")
                {
                    return left;
                }
                _pos++;
                object right = Sum();
                if (op == "==")
                {
                    return Equals(left, right);
                }
                if (op == "~=")
                {
                    return !Equals(left, right);
                }
                int cmp;
                if (left is double a && right is double b)
                {
                    cmp = a.CompareTo(b);
                }
                else if (left is string s && right is string t)
                {
                    cmp = string.CompareOrdinal(s, t);
                }
                else
                {
                    throw new FormatException();
                }
                switch (op)
                {
                    case "<": return cmp < 0;
                    case ">": return cmp > 0;
                    case "<=": return cmp <= 0;
                    default: return cmp >= 0;
                }
            }

            private object Sum()
            {
                object left = Primary();
                while (Peek == "+" || Peek == "-")
                {
                    bool add = Next() == "+";
                    if (!(left is double a) || !(Primary() is double b))
                    {
                        throw new FormatException();
                    }
                    left = add ? a + b : a - b;
                }
                return left;
            }

            private object Primary()
            {
                string token = Peek;
                if (token == null)
                {
                    throw new FormatException();
                }
                if (token == "Variable")
                {
                    return DialogueLua.GetVariable(VariableName()).value;
                }
                _pos++;
                switch (token)
                {
                    case "true": return true;
                    case "false": return false;
                    case "nil": return null;
                    case "(":
                        object inner = Or();
                        Expect(")");
                        return inner;
                    case "-":
                        if (Primary() is double d)
                        {
                            return -d;
                        }
                        throw new FormatException();
                }
                if (token.StartsWith("\""))
                {
                    return token.Substring(1);
                }
                if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    return number;
                }
                throw new FormatException();
            }
        }
    }
}
