// Stand-in for Fungus's CSVSupport (outside code, not here): only the members the scripts call.
using System.Text;

namespace Fungus
{
    public static class CSVSupport
    {
        /// <summary>
        /// Turns escaped sequences such as \n, \t, \r, \" and \\ into the characters they stand for.
        /// Any other backslash pair is kept as written. Null gives "".
        /// </summary>
        public static string Unescape(string s)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            if (s.IndexOf('\\') < 0) return s;
            StringBuilder sb = new StringBuilder(s.Length);
            for (int k = 0; k < s.Length; k++)
            {
                char c = s[k];
                if (c != '\\' || k + 1 >= s.Length) { sb.Append(c); continue; }
                char e = s[k + 1];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case '"': sb.Append('"'); break;
                    case '\'': sb.Append('\''); break;
                    case '\\': sb.Append('\\'); break;
                    default: sb.Append(c).Append(e); break;
                }
                k++;
            }
            return sb.ToString();
        }
    }
}
