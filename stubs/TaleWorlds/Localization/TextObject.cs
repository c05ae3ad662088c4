// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TaleWorlds.Localization
{
    public class TextObject
    {
        public TextObject(string value = "", Dictionary<string, object> attributes = null)
        {
            Value = value ?? string.Empty;
            Attributes = attributes;
        }

        public static TextObject Empty => new TextObject();

        public string Value { get; set; }
        public Dictionary<string, object> Attributes { get; private set; }

        public static bool IsNullOrEmpty(TextObject text)
        {
            return text == null || text.IsEmpty();
        }

        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(ToString());
        }

        public bool Contains(string text)
        {
            return Value.Contains(text);
        }

        public string GetID()
        {
            if (Value.StartsWith("{=") && Value.IndexOf('}') > 2)
            {
                return Value.Substring(2, Value.IndexOf('}') - 2);
            }
            return null;
        }

        public TextObject CopyTextObject()
        {
            return new TextObject(Value, Attributes == null ? null : new Dictionary<string, object>(Attributes));
        }

        public TextObject SetTextVariable(string tag, TextObject variable)
        {
            return SetVariable(tag, variable);
        }

        public TextObject SetTextVariable(string tag, string variable)
        {
            return SetVariable(tag, variable);
        }

        public TextObject SetTextVariable(string tag, int variable)
        {
            return SetVariable(tag, variable);
        }

        public TextObject SetTextVariable(string tag, float variable)
        {
            return SetVariable(tag, variable);
        }

        private TextObject SetVariable(string tag, object variable)
        {
            if (Attributes == null)
            {
                Attributes = new Dictionary<string, object>();
            }
            Attributes[tag] = variable;
            return this;
        }

        public override string ToString()
        {
            return Process(Value, 0);
        }

        // Strips the "{=id}" prefix and fills in {VAR}, {VAR.ATTR}, {PLURAL(VAR)} and
        // {?COND}..{?}..{\?} from this text's variables, then the global ones.
        private string Process(string text, int depth)
        {
            if (depth > 16)
            {
                return text;
            }
            // A "{=id}" prefix is only cut off here and the rest is used as is, whereas the game
            // looks the id up in its language files for a translated text.
            if (text.StartsWith("{=") && text.IndexOf('}') > 0)
            {
                text = text.Substring(text.IndexOf('}') + 1);
            }
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                int close = text[i] == '{' ? text.IndexOf('}', i) : -1;
                if (close < 0)
                {
                    sb.Append(text[i]);
                    i++;
                    continue;
                }
                string token = text.Substring(i + 1, close - i - 1);
                i = close + 1;
                if (token.Length > 1 && token[0] == '?')
                {
                    FindConditionalParts(text, i, out int elseStart, out int elseEnd, out int endStart, out int endEnd);
                    string thenPart = text.Substring(i, (elseStart >= 0 ? elseStart : endStart) - i);
                    string elsePart = elseStart >= 0 ? text.Substring(elseEnd, endStart - elseEnd) : string.Empty;
                    sb.Append(Process(IsTrue(token.Substring(1)) ? thenPart : elsePart, depth + 1));
                    i = endEnd;
                }
                else if (token.StartsWith("PLURAL(") && token.EndsWith(")"))
                {
                    string word = ValueToString(Lookup(token.Substring(7, token.Length - 8)), depth);
                    // Plurals are made by appending "s" to the resolved word, e.g. "sword" gives
                    // "swords", not by the game's per-language plural rules.
                    sb.Append(word == null ? "{" + token + "}" : word + "s");
                }
                else if (token.StartsWith("="))
                {
                }
                else
                {
                    string value = ValueToString(Lookup(token), depth);
                    sb.Append(value ?? "{" + token + "}");
                }
            }
            return sb.ToString();
        }

        private static void FindConditionalParts(string text, int start, out int elseStart, out int elseEnd, out int endStart, out int endEnd)
        {
            elseStart = elseEnd = -1;
            endStart = endEnd = text.Length;
            int nesting = 0;
            int i = start;
            while (i < text.Length)
            {
                int open = text.IndexOf('{', i);
                int close = open < 0 ? -1 : text.IndexOf('}', open);
                if (close < 0)
                {
                    return;
                }
                string token = text.Substring(open + 1, close - open - 1);
                if (token.Length > 1 && token[0] == '?')
                {
                    nesting++;
                }
                else if (token == "?" && nesting == 0 && elseStart < 0)
                {
                    elseStart = open;
                    elseEnd = close + 1;
                }
                else if (token == "\\?")
                {
                    if (nesting == 0)
                    {
                        endStart = open;
                        endEnd = close + 1;
                        return;
                    }
                    nesting--;
                }
                i = close + 1;
            }
        }

        private bool IsTrue(string condition)
        {
            condition = condition.Trim();
            if (condition.StartsWith("(") && condition.EndsWith(")"))
            {
                condition = condition.Substring(1, condition.Length - 2).Trim();
                foreach (string op in new[] { ">=", "<=", "!=", "==", ">", "<" })
                {
                    int at = condition.IndexOf(op);
                    if (at > 0)
                    {
                        double left = ToNumber(condition.Substring(0, at).Trim());
                        double right = ToNumber(condition.Substring(at + op.Length).Trim());
                        switch (op)
                        {
                            case ">=": return left >= right;
                            case "<=": return left <= right;
                            case "!=": return left != right;
                            case "==": return left == right;
                            case ">": return left > right;
                            default: return left < right;
                        }
                    }
                }
            }
            if (condition.StartsWith("!"))
            {
                return !IsTrue(condition.Substring(1));
            }
            string value = ValueToString(Lookup(condition), 0);
            return !string.IsNullOrEmpty(value) && value != "0" && value != "false" && value != "False";
        }

        private double ToNumber(string operand)
        {
            if (double.TryParse(operand, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return number;
            }
            double.TryParse(ValueToString(Lookup(operand), 0), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            return number;
        }

        private object Lookup(string path)
        {
            string[] parts = path.Split('.');
            object value = GetVariable(parts[0]);
            for (int i = 1; i < parts.Length && value != null; i++)
            {
                value = value is TextObject inner ? inner.GetVariable(parts[i]) : null;
            }
            return value;
        }

        private object GetVariable(string tag)
        {
            if (Attributes != null && Attributes.TryGetValue(tag, out object value))
            {
                return value;
            }
            return MBTextManager.GetVariable(tag);
        }

        private string ValueToString(object value, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case TextObject text:
                    return text.Process(text.Value, depth + 1);
                case string s:
                    return Process(s, depth + 1);
                case float f:
                    return f.ToString("0.##", CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
