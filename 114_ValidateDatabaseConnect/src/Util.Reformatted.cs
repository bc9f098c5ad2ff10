/*
 * Text helpers for the connection checker: base64 conversion of command-line values and output,
 * XML escaping, and writing a connection string to standard output. A separate helper starts a
 * windowless child process and returns its exit code, or -1 when starting or waiting throws.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ValidateDatabaseConnect
{
    static class Util
    {
        /// <summary>
        /// Decodes base64 into UTF-8 text. Empty input gives an empty string, and invalid base64
        /// throws FormatException to the caller.
        /// </summary>
        internal static string ConvertFromBase64(string s)
        {
            byte[] bytes = Convert.FromBase64String(s);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Null gives an empty string instead of an exception.
        /// </summary>
        internal static string ConvertToBase64(string s)
        {
            if(s == null)
            {
                return "";
            }

            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Null or empty input comes back unchanged; "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
        /// </summary>
        internal static string EscapeXml(string s)
        {
            var s1 = s;

            if (!string.IsNullOrEmpty(s1))
            {
                // Escape key words
                s1 = s1.Replace("&", "&amp;");
                // The ampersand replacement above must stay first, or the entities added below
                // would turn into "&amp;lt;" and so on.
                s1 = s1.Replace("'", "&apos;");
                s1 = s1.Replace("\"", "&quot;");
                s1 = s1.Replace(">", "&gt;");
                s1 = s1.Replace("<", "&lt;");
            }

            return s1;
        }   

        /// <summary>
        /// Escaping happens before base64, so with -f and -b a caller decodes XML-escaped text:
        /// "a&amp;b" is written as the base64 of "a&amp;amp;b". No line break follows.
        /// </summary>
        internal static void ConsoleConnectionString(bool needEscapeXml, 
                                                   bool covertBase64, 
                                                     string connectionString)
        {
            string s = connectionString;

            if (needEscapeXml)
            {
                s = EscapeXml(s);
            }

            if(covertBase64)
            {
                s = ConvertToBase64(s);
            }

            Console.Write(s);
        }

        /// <summary>
        /// Run process,return exit code.
        /// </summary>
        internal static int RunProcess(string name,
                                       string arguments, 
                                       string path = null)
        {
            int exitCode = 0;

            // With no path, the working directory is the folder of name. A bare name like
            // "tool.exe" has no folder, so the current directory is used instead.
            if (path == null)
            {
                path = Path.GetDirectoryName(name);
            }

            if (string.IsNullOrEmpty(path))
            {
                path = Environment.CurrentDirectory;
            }

            var psi = new ProcessStartInfo
            {
                UseShellExecute = false,
                WorkingDirectory = path,
                FileName = name,
                Arguments = arguments,
                Verb = "runas",
                CreateNoWindow = true, // don't show child process's window
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            try
            {
                var process = Process.Start(psi);
                // Both redirected streams are read asynchronously; no handler is attached here, so
                // their lines are dropped.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                        process.WaitForExit();
                
                exitCode = process.ExitCode;
            }
            catch 
            {
                exitCode = -1;
            }

            return exitCode;
        }
    }
}
