/*
 * Drives Security.exe end to end through its command line, standard input and the files it leaves
 * behind. Xunit makes a new instance per test, so each test gets its own work folder as the
 * process's working directory. Run starts a process with all three streams redirected, feeds one
 * input line and returns stdout followed by stderr. The csv test imports a signer certificate with
 * certmgr under a HOME inside work and answers the selection prompt. It then checks the slip,
 * kousei.xml, the signatures' certificate and SHA-1 digests, the numbering on a second run, and
 * the message when nothing is chosen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Ionic.Zip;
using Xunit;

namespace SigsamConsole.Tests
{
    /// <summary>
    /// Runs the built Security.exe under mono in a temporary folder, as a user does.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Used both to write the CSV input and to find entry names in the raw zip bytes.
        /// </summary>
        static readonly Encoding ShiftJis = Encoding.GetEncoding("shift_jis");
        readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Relative paths in arguments resolve against work; entries in environment are set over
        /// the inherited environment, overriding same-named variables.
        /// </summary>
        string Run(string file, string arguments, string input = "", Dictionary<string, string> environment = null)
        {
            var start = new ProcessStartInfo(file, arguments)
            {
                WorkingDirectory = work,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var pair in environment ?? new Dictionary<string, string>())
            {
                start.EnvironmentVariables[pair.Key] = pair.Value;
            }
            using (var process = Process.Start(start))
            {
                // Closing stdin after the one line lets a ReadLine in the child return the answer,
                // and any further read sees end of stream instead of waiting.
                process.StandardInput.WriteLine(input);
                process.StandardInput.Close();
                // Stderr is drained in the background while stdout is read, so a child filling the
                // stderr pipe cannot stall both processes.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        string RunSecurity(string arguments, string input = "", Dictionary<string, string> environment = null)
        {
            // The exe path is quoted so a base directory with spaces stays one argument to mono.
            return Run("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Security.exe") + "\" " + arguments, input, environment);
        }

        [Fact]
        public void OutputDirModeCreatesNestedFolder()
        {
            // Both levels are missing beforehand, so the mode has to create intermediate folders.
            RunSecurity("-m output_dir -o new/nested");

            Assert.True(Directory.Exists(Path.Combine(work, "new", "nested")));
        }

        [Fact]
        public void ZipFileModeZipsFolderWithShiftJisNames()
        {
            Directory.CreateDirectory(Path.Combine(work, "dir"));
            File.WriteAllText(Path.Combine(work, "dir", "届書.txt"), "届書");
            File.WriteAllText(Path.Combine(work, "dir", "a.txt"), "a");

            RunSecurity("-m zip_file -s dir -z 申請.zip");

            // The zip is expected inside the source folder, not in work.
            string zip_path = Path.Combine(work, "dir", "申請.zip");
            byte[] bytes = File.ReadAllBytes(zip_path);
            byte[] name = ShiftJis.GetBytes("届書.txt");
            // Finding the Shift_JIS bytes of the name in the raw file shows the entry name was
            // stored in that encoding.
            Assert.Contains(Enumerable.Range(0, bytes.Length - name.Length), i => bytes.Skip(i).Take(name.Length).SequenceEqual(name));
            using (var zip = ZipFile.Read(zip_path, new ReadOptions { Encoding = ShiftJis }))
            {
                // Ordinal ordering keeps the expected order independent of the current culture.
                Assert.Equal(new[] { "a.txt", "届書.txt" }, zip.EntryFileNames.OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void WithoutModeNothingIsDoneAndParserNamesMode()
        {
            // With no -m, the parser's error must name the option, and the -o folder must not be
            // created.
            string output = RunSecurity("-o nothing");

            Assert.Contains("'m, mode' is missing", output);
            Assert.False(Directory.Exists(Path.Combine(work, "nothing")));
        }

        [Fact]
        public void CsvModeBuildsSignedApplicationFolder()
        {
            string home = Path.Combine(work, "home");
            // Pointing HOME and XDG_CONFIG_HOME into work gives certmgr and the program one
            // certificate store that exists only for this test.
            var environment = new Dictionary<string, string> { { "HOME", home }, { "XDG_CONFIG_HOME", Path.Combine(home, ".config") } };
            string pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "signer.pfx");
            Run("certmgr", "-add -c -p test My \"" + pfx + "\"", "", environment);
            // Its raw bytes are compared with the certificate embedded in each signature file.
            var signer = new X509Certificate2(pfx, "test");

            File.WriteAllBytes(Path.Combine(work, "todoke.csv"), ShiftJis.GetBytes(
                "22223,1234567,001,20261201\r\n[kanri]\r\n山田社労士事務所\r\n" +
                "01,ｲﾛﾊ,12345,100,0001,東京都千代田区,株式会社見本,佐藤一郎,03-1234-5678\r\n" +
                "[data]\r\n22007041,1,田中太郎\r\n22007041,2,鈴木花子\r\n"));
            File.WriteAllText(Path.Combine(work, "添付.txt"), "attachment");
            string arguments = "-m csv -c todoke.csv -d 1002 -o out -a 添付.txt" +
                " -p LastName:山田,LastNameKana:ヤマダ,FirstName:太郎,FirstNameKana:タロウ,CorporationName:株式会社見本,CorporationNameKana:カブシキガイシャミホン,Address:東京都千代田区,AddressKana:トウキョウトチヨダク,ZipCode:100-0001,Phone:03-1234-5678" +
                " -r LastName:佐藤,LastNameKana:サトウ,FirstName:花子,FirstNameKana:ハナコ,CorporationName:佐藤事務所,CorporationNameKana:サトウジムショ,Address:東京都港区,AddressKana:トウキョウトミナトク,ZipCode:105-0001,Phone:03-9876-5432,Email:sato@example.com";

            // The answer "1" picks the first certificate listed at the selection prompt.
            string output = RunSecurity(arguments, "1", environment);

            string folder = Path.Combine(work, "out", "4950000005583000(1)");
            Assert.True(Directory.Exists(folder), output);
            var slip = Load(Path.Combine(folder, "495000000558300001_01.xml"));
            Assert.Equal("2", slip.SelectSingleNode("//届書総件数x資格取得届").InnerText);
            // The expected "38" comes from the CSV's first line; its derivation is not shown here.
            Assert.Equal("38", slip.SelectSingleNode("//作成年月日/年").InnerText);

            var kousei = Load(Path.Combine(folder, "kousei.xml"));
            Assert.Equal("中央年金事務所", kousei.SelectSingleNode("//提出先名称").InnerText);
            Assert.Equal("山田　太郎", kousei.SelectSingleNode("//申請者情報/氏名").InnerText);
            // The attachment list must name exactly the slip, the CSV, the added file and every
            // kousei2 file.
            var listed = kousei.SelectNodes("//構成情報/添付書類属性情報/添付書類ファイル名称").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            var components = Directory.GetFiles(folder, "kousei2*.xml");
            Assert.Equal(3, components.Length);
            Assert.Equal(new[] { "495000000558300001_01.xml", "todoke.csv", "添付.txt" }.Concat(components.Select(Path.GetFileName)).OrderBy(n => n, StringComparer.Ordinal),
                listed.OrderBy(n => n, StringComparer.Ordinal));

            foreach (var component in components)
            {
                var signature = Load(component);
                Assert.Equal(Convert.ToBase64String(signer.RawData), signature.SelectSingleNode("//*[local-name()='X509Certificate']").InnerText);
                // The one Reference whose URI is not a "#" fragment points at a file in the
                // folder, percent-escaped, so it is unescaped before being joined.
                var reference = signature.SelectSingleNode("//*[local-name()='Reference'][not(starts-with(@URI, '#'))]");
                string file = Path.Combine(folder, Uri.UnescapeDataString(reference.Attributes["URI"].Value));
                using (var sha1 = SHA1.Create())
                {
                    // The recorded digest must be the base64 SHA-1 of the file's bytes on disk.
                    Assert.Equal(Convert.ToBase64String(sha1.ComputeHash(File.ReadAllBytes(file))), reference.SelectSingleNode("*[local-name()='DigestValue']").InnerText);
                }
            }

            // A second run with the same arguments must leave the first folder and number the new
            // one (2).
            RunSecurity(arguments, "1", environment);

            Assert.True(File.Exists(Path.Combine(work, "out", "4950000005583000(2)", "kousei.xml")));

            // An empty answer selects no certificate, and the program must say so.
            Assert.Contains("証明書が選択されませんでした。", RunSecurity(arguments, "", environment));
        }

        static XmlDocument Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }
    }
}
