using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Utility
{
    /// <summary>
    /// Shared helpers of the identity service: tenant ids and paths, name checks, codes.
    /// </summary>
    public static class Util
    {
        private const char PathDelimiter = '/';
        private const char RoleDelimiter = '$';
        private static readonly char[] InvalidNameChars = { '/', '\\', '$', '\r', '\n', '\t' };

        /// <summary>
        /// True for no tenant at all and for the global tenant.
        /// </summary>
        public static bool IsGlobalTenant(string tenantId)
        {
            return string.IsNullOrEmpty(tenantId) || string.Equals(tenantId, Consts.GlobalTenant.Id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Tenant paths as stored: "/a/b", with no blank parts and no trailing delimiter; blanks dropped,
        /// duplicates (ignoring case) once.
        /// </summary>
        public static IEnumerable<string> ReviseTenantPaths(IEnumerable<string> paths)
        {
            if (paths == null)
            {
                return Enumerable.Empty<string>();
            }

            return paths.Select(ReviseTenantPath)
                .Where(p => p != null)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Roles as "path$name" for organisation roles or "name" for global ones; the path part is
        /// revised like a tenant path.
        /// </summary>
        public static IEnumerable<string> ReviseRolePaths(IEnumerable<string> roles)
        {
            if (roles == null)
            {
                return Enumerable.Empty<string>();
            }

            return roles.Where(r => !string.IsNullOrWhiteSpace(r))
                .Select(r =>
                {
                    var index = r.LastIndexOf(RoleDelimiter);
                    if (index < 0)
                    {
                        return r.Trim();
                    }

                    var path = ReviseTenantPath(r.Substring(0, index));
                    var name = r.Substring(index + 1).Trim();
                    return path == null ? name : path + RoleDelimiter + name;
                })
                .Where(r => r.Length > 0)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        private static string ReviseTenantPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            var parts = path.Replace('\\', PathDelimiter).Split(PathDelimiter)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .ToArray();
            return parts.Length == 0 ? null : PathDelimiter + string.Join(PathDelimiter, parts);
        }

        /// <summary>
        /// Orders number lists item by item; a shorter list that is a prefix of a longer one comes first.
        /// </summary>
        public static readonly IComparer<IEnumerable<int>> NumberListComparer = Comparer<IEnumerable<int>>.Create((x, y) =>
        {
            using var ex = (x ?? Enumerable.Empty<int>()).GetEnumerator();
            using var ey = (y ?? Enumerable.Empty<int>()).GetEnumerator();
            while (true)
            {
                var hasX = ex.MoveNext();
                var hasY = ey.MoveNext();
                if (!hasX || !hasY)
                {
                    return hasX.CompareTo(hasY);
                }

                var result = ex.Current.CompareTo(ey.Current);
                if (result != 0)
                {
                    return result;
                }
            }
        });

        public static bool IsValidEmailAddress(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                return new MailAddress(email).Address == email.Trim();
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static bool IsValidName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.Trim() == name && name.IndexOfAny(InvalidNameChars) < 0;
        }

        public static bool IsValidRoleName(string name) => IsValidName(name);

        public static bool IsValidTenantName(string name) => IsValidName(name);

        public static bool IsValidResourceName(string name) => !string.IsNullOrWhiteSpace(name) && Regex.IsMatch(name, @"^[\w\-.:]+$");

        public static bool IsValidCustomPropertyName(this string name) => IsValidName(name);

        /// <summary>
        /// The names of the built-in global roles.
        /// </summary>
        public static bool IsBuiltInRole(string name)
        {
            return new[] { RoleStorageConsts.RoleAdmin, RoleStorageConsts.RoleEveryone, RoleStorageConsts.RoleApprover }
                .Any(r => string.Equals(r.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The reset code as it goes into the mail link (URL-safe base64).
        /// </summary>
        public static string EncodeResetPasswordCode(string code)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(code)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The reset code from the mail link; null when the text is no encoded code.
        /// </summary>
        public static string DecodeResetPasswordCode(string encoded)
        {
            if (string.IsNullOrEmpty(encoded))
            {
                return null;
            }

            var text = encoded.Replace('-', '+').Replace('_', '/');
            text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(text));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string Base64Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }

        public static string Stream2Base64String(Stream stream)
        {
            using var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return Convert.ToBase64String(buffer.ToArray());
        }
    }
}
