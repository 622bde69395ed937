/*
 * Declares the command-line options that CommandLineParser fills in. Mode is the only required
 * option. Program reads Mode to pick a branch, and each branch uses only the options it needs.
 */
using System.Collections.Generic;
using CommandLine;

namespace SigsamConsole
{
    class Options
    {
        // モード
        [Option('m', "mode", Required = true,
          HelpText = "モードは必ず設定してください")]
        public string Mode
        {
            get;
            set;
        }

        // csv全部入り
        [Option('c', "csv",
          HelpText = "CSVファイルのパスを入力してください。")]
        public string CsvFile
        {
            get;
            set;
        }

        // 添付CSV
        [Option('a', "attached_files", Separator = ',',
          HelpText = "添付するファイルをカンマ区切りで入力してください。")]
        public IList<string> AttachedFiles
        {
            // The parser splits this value on commas. In csv mode each item is a file path that is
            // copied into the output folder.
            get;
            set;
        }

        // 提出先
        [Option('d', "destination",
          HelpText = "提出先識別子は必ず入力してください。")]
        public string DestinationNumber
        {
            get;
            set;
        }

        // 申請者情報
        [Option('p', "applicant",Separator = ',',
          HelpText = "申請者情報を入力してください。") ]
        public IList<string> ApplicantInfo
        {
            // Each item is Key:Value. Program splits it at the first colon, so a value may contain
            // colons but not commas.
            get;
            set;
        }

        // 社労士情報
        [Option('r', "syaroushi", Separator = ',',
          HelpText = "社労士情報を入力してください。")]
        public IList<string> SyaroushiInfo
        {
            get;
            set;
        }

        // 出力先ディレクトリ
        [Option('o', "output_dir",
          HelpText = "")]
        public string OutputDir
        {
            // In csv mode this is the parent of the numbered result folder. In output_dir mode it
            // is the folder that gets created.
            get;
            set;
        }

        // zipファイル名
        [Option('z', "zip_file",
          HelpText = "zipファイル名を指定してください。")]
        public string ZipFile
        {
            get;
            set;
        }

        // zipするフォルダ
        [Option('s', "set_dir",
          HelpText = "指定したサブフォルダをzipします。")]
        public string SetDir
        {
            // In zip_file mode this folder is compressed, and the zip is saved inside it.
            get;
            set;
        }
    }
}
