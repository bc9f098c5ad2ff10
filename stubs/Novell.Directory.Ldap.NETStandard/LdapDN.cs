// Stand-in for Novell.Directory.Ldap.NETStandard (not served): LdapDN.isValid, telling a
// distinguished name ("cn=x,dc=y") from a plain or DOMAIN\user name.
namespace Novell.Directory.Ldap
{
    public static class LdapDN
    {
        public static bool isValid(string dn)
        {
            if (string.IsNullOrWhiteSpace(dn))
                return false;

            // Split into attribute=value parts on unescaped ',' or '+'.
            var part = new System.Text.StringBuilder();
            var escaped = false;
            foreach (var c in dn)
            {
                if (escaped)
                {
                    part.Append('x');
                    escaped = false;
                }
                else if (c == '\\')
                {
                    escaped = true;
                }
                else if (c == ',' || c == '+')
                {
                    if (!IsValidRdn(part.ToString()))
                        return false;
                    part.Clear();
                }
                else
                {
                    part.Append(c);
                }
            }
            return !escaped && IsValidRdn(part.ToString());
        }

        private static bool IsValidRdn(string rdn)
        {
            var index = rdn.IndexOf('=');
            if (index <= 0)
                return false;
            var type = rdn.Substring(0, index).Trim();
            if (type.Length == 0)
                return false;
            // An attribute type is a name (letter, then letters, digits, '-') or a dotted OID.
            if (char.IsLetter(type[0]))
            {
                foreach (var c in type)
                    if (!(char.IsLetterOrDigit(c) || c == '-'))
                        return false;
                return true;
            }
            foreach (var c in type)
                if (!(char.IsDigit(c) || c == '.'))
                    return false;
            return true;
        }
    }
}
