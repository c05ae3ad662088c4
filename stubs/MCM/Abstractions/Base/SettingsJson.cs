// Small replacement for MCM's settings API: a tiny JSON reader for the saved settings file.
// Objects become Dictionary<string, object>, arrays List<object>, numbers double.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MCM.Abstractions.Base
{
    internal sealed class SettingsJson
    {
        private readonly string _text;
        private int _pos;

        private SettingsJson(string text)
        {
            _text = text;
        }

        public static object Parse(string text)
        {
            var reader = new SettingsJson(text);
            try
            {
                object value = reader.ReadValue();
                reader.SkipSpace();
                return reader._pos == text.Length ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private object ReadValue()
        {
            SkipSpace();
            if (_pos >= _text.Length)
            {
                throw new FormatException();
            }
            char c = _text[_pos];
            if (c == '{')
            {
                return ReadObject();
            }
            if (c == '[')
            {
                return ReadArray();
            }
            if (c == '"')
            {
                return ReadString();
            }
            if (Match("true"))
            {
                return true;
            }
            if (Match("false"))
            {
                return false;
            }
            if (Match("null"))
            {
                return null;
            }
            int start = _pos;
            while (_pos < _text.Length && "+-0123456789.eE".IndexOf(_text[_pos]) >= 0)
            {
                _pos++;
            }
            if (!double.TryParse(_text.Substring(start, _pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                throw new FormatException();
            }
            return number;
        }

        private Dictionary<string, object> ReadObject()
        {
            var result = new Dictionary<string, object>();
            _pos++;
            SkipSpace();
            if (Match("}"))
            {
                return result;
            }
            do
            {
                SkipSpace();
                string key = ReadString();
                SkipSpace();
                Expect(':');
                result[key] = ReadValue();
                SkipSpace();
            }
            while (Match(","));
            Expect('}');
            return result;
        }

        private List<object> ReadArray()
        {
            var result = new List<object>();
            _pos++;
            SkipSpace();
            if (Match("]"))
            {
                return result;
            }
            do
            {
                result.Add(ReadValue());
                SkipSpace();
            }
            while (Match(","));
            Expect(']');
            return result;
        }

        private string ReadString()
        {
            Expect('"');
            var sb = new StringBuilder();
            while (_pos < _text.Length && _text[_pos] != '"')
            {
                char c = _text[_pos++];
                if (c == '\\' && _pos < _text.Length)
                {
                    char e = _text[_pos++];
                    switch (e)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'r': sb.Append('\r'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (_pos + 4 > _text.Length)
                            {
                                throw new FormatException();
                            }
                            sb.Append((char)int.Parse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            _pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            Expect('"');
            return sb.ToString();
        }

        private void SkipSpace()
        {
            while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
            {
                _pos++;
            }
        }

        private bool Match(string word)
        {
            if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
            {
                return false;
            }
            _pos += word.Length;
            return true;
        }

        private void Expect(char c)
        {
            if (_pos >= _text.Length || _text[_pos] != c)
            {
                throw new FormatException();
            }
            _pos++;
        }
    }
}
