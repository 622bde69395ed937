/*
 * Main fills an Options object from the command line and acts on Mode. "output_dir" creates a
 * folder, "csv" builds a signed application package, "zip_file" compresses a folder, and any other
 * mode or a failed parse does nothing further. In csv mode the steps run in a fixed order. It
 * picks a free numbered output folder and saves the batch header there. It looks up the procedure
 * row by ID, then reads the destination CSV that row names. It turns the -p and -r Key:Value lists
 * into applicant and contact records. It then signs and saves one component document each for the
 * application form, the input CSV and every attached file. A final management document lists every
 * entry collected in sinsei_dic, so it is built last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommandLine;
using CommandLine.Text;
using SigsamConsole.Core;
using CsvHelper;
using System.IO;
using SigsamConsole.Core.Property;
using System.Web;
using Microsoft.VisualBasic;
using Ionic.Zlib;
using Ionic.Zip;

namespace SigsamConsole
{
    class Program
    {
        /// <summary>
        /// mainメソッド
        /// 受け付けたオプションを参考に申請データを作成する
        /// コマンド引数：
        /// -mode  モード、通常 csvヲ指定
        /// -c     csvファイルのパス
        /// -d     提出先識別子
        /// -p　　 申請者情報（項目名:値 をカンマ区切り）
        /// -r     社労士情報（項目名:値 をカンマ区切り）
        /// </summary>
        static void Main(string[] args)
        {

            var options = new Options();
            // The factory hands back the pre-made options, so parsed values land in it. Any other
            // result, such as a missing required -m, leaves arg_check false and Main ends.
            bool arg_check = CommandLine.Parser.Default.ParseArguments(() => options, args).Tag == ParserResultType.Parsed;

            if(arg_check)
            {
                if (options.Mode == "output_dir")
                {
                    if (!string.IsNullOrEmpty(options.OutputDir))
                    {
                        // This runs only when a directory was given. CreateDirectory also creates
                        // missing parent folders and does nothing if the folder already exists.
                        System.IO.Directory.CreateDirectory(options.OutputDir);
                    }
                }

                //通常パターン
                else if (options.Mode == "csv")
                {
                    //csvのパス
                    CsvBatchHeaderDocument csv_batch_header_document = new CsvBatchHeaderDocument(options.CsvFile);

                    //出力先のパス  ここですべて
                    string output_path = "";
                    // Tries ID(1) through ID(999) and keeps the first name with no existing
                    // directory. For example, with out/P(1) present and out/P(2) absent,
                    // output_path becomes out/P(2). If all 999 exist, the loop ends holding
                    // ID(999).
                    for(int i = 1; i <= 999; i++){
                        output_path = options.OutputDir + Path.DirectorySeparatorChar + csv_batch_header_document.procedure.Id + "(" + i + ")";
                        if(!(System.IO.Directory.Exists(output_path)))
                        {
                            // 空きあり。繰り返し終了
                            break;
                        }
                    }

                    // Every later Sign, Save and File.Copy in this branch is given this same
                    // output_path.
                    csv_batch_header_document.Save(output_path);

                    //手続の情報はここに
                    var procedure_reader = new CsvReader(new StreamReader(AppDomain.CurrentDomain.BaseDirectory + @"Data/Csv/procedure.csv", Encoding.GetEncoding("shift_jis")));
                    // procedure.csv is read from the program's base directory in Shift-JIS, with
                    // columns taken by position through ProcedureMap.
                    procedure_reader.Configuration.RegisterClassMap<Core.CsvClassMap.ProcedureMap>();
                    var procedures = procedure_reader.GetRecords<Procedure>();
                    var procedure = new Procedure();
                    var destination_csv_name = "";

                    //手続IDに基づいて提出先のCSVの名前を決める
                    foreach (var d in procedures)
                    {
                        // There is no break, so if several rows share the ID the last one wins.
                        // With no match, procedure stays an empty Procedure and
                        // destination_csv_name stays empty, which gives a path ending in
                        // Data/Csv/.csv.
                        if (csv_batch_header_document.procedure.Id == d.Id){
                            destination_csv_name = d.Destination;
                            procedure = d;
                        }
                    }
                    // GetRecords reads lazily from the open stream, so the reader is disposed only
                    // after the loop has pulled every row.
                    procedure_reader.Dispose();

                    //CSVの名前
                    //destination_csv_name 相対パス
                    var destination_csv_path = AppDomain.CurrentDomain.BaseDirectory + @"Data/Csv/" + destination_csv_name + ".csv";


                    //提出先の情報はここに
                    var destination_reader = new CsvReader(new StreamReader(destination_csv_path, Encoding.GetEncoding("shift_jis")));
                    // Which destination file is read depends on the procedure row found above, so
                    // this lookup must follow it.
                    destination_reader.Configuration.RegisterClassMap<Core.CsvClassMap.DestinationMap>();
                    var destinations = destination_reader.GetRecords<Destination>();
                    var destination = new Destination();

                    foreach (var d in destinations)
                    {
                        //提出先識別子が一致したら
                        if (d.Id == options.DestinationNumber)
                        {
                            // The last row whose Id equals the -d value wins. With no match,
                            // destination keeps its default values.
                            destination = d;
                        }
                        continue;
                    }
                    destination_reader.Dispose();

                    //申請者はここ
                    Dictionary<string, string> applicant_dic = new Dictionary<string, string>();
                    foreach (var arg in options.ApplicantInfo)
                    {
                        string[] act;
                        // Splits at the first colon only, so "Address:1-2:3" gives key Address and
                        // value 1-2:3. An item with no colon has no act[1] and throws, and a
                        // repeated key keeps its later value.
                        act = arg.Split(new[] { ':' }, 2);
                        applicant_dic[act[0]] = act[1];
                    }

                    Applicant applicant = new Applicant();
                    // Each of these ten keys must be present and spelled with exact case, or the
                    // indexer throws KeyNotFoundException.
                    applicant.LastName         = applicant_dic["LastName"];
                    applicant.LastNameKana     = applicant_dic["LastNameKana"];
                    applicant.FirstName        = applicant_dic["FirstName"];
                    applicant.FirstNameKana    = applicant_dic["FirstNameKana"];
                    applicant.CorporationName  = applicant_dic["CorporationName"];
                    applicant.CorporationNameKana = applicant_dic["CorporationNameKana"];
                    applicant.Address          = applicant_dic["Address"];
                    applicant.AddressKana      = applicant_dic["AddressKana"];
                    applicant.ZipCode          = applicant_dic["ZipCode"];
                    applicant.Phone            = applicant_dic["Phone"];

                    //社労士の情報
                    Dictionary<string, string> syaroushi_dic = new Dictionary<string, string>();
                    foreach (var arg in options.SyaroushiInfo)
                    {
                        string[] act;
                        act = arg.Split(new[] { ':' }, 2);
                        syaroushi_dic[act[0]] = act[1];
                    }
                   
                    //ここで相談窓口の情報生成
                    ContactInformation syaroushi = new ContactInformation();
                    // The same rules as the applicant list apply, plus a required Email key, for
                    // eleven keys in all.
                    syaroushi.LastName         = syaroushi_dic["LastName"];
                    syaroushi.LastNameKana     = syaroushi_dic["LastNameKana"];
                    syaroushi.FirstName        = syaroushi_dic["FirstName"];
                    syaroushi.FirstNameKana    = syaroushi_dic["FirstNameKana"];
                    syaroushi.CorporationName  = syaroushi_dic["CorporationName"];
                    syaroushi.CorporationNameKana = syaroushi_dic["CorporationNameKana"];
                    syaroushi.Address          = syaroushi_dic["Address"];
                    syaroushi.AddressKana      = syaroushi_dic["AddressKana"];
                    syaroushi.ZipCode          = syaroushi_dic["ZipCode"];
                    syaroushi.Phone            = syaroushi_dic["Phone"];
                    syaroushi.Email            = syaroushi_dic["Email"];



                    //ファイルの電子署名に使う
                    Key xml_dsig_key = new Key();
                    // A missing certificate stops the run here, after the batch header has already
                    // been saved to output_path.
                    if (xml_dsig_key.certificate == null)
                    {
                        Console.Error.WriteLine("証明書が選択されませんでした。");
                        return;
                    }

                    //申請書の構成情報
                    Dictionary<string, EgovXmlDocument> sinsei_dic = new Dictionary<string, EgovXmlDocument>();
                    EgovXmlDocument sinsei_info = new EgovXmlDocument();
                    sinsei_info.GenerateApplicationComponentInfo();
                    sinsei_info.EditWithXPath(procedure.AgencyId, "//手続番号/受付行政機関ID");
                    sinsei_info.EditWithXPath(procedure.ApplicationID, "//手続番号/手続ID");
                    sinsei_info.EditWithXPath(procedure.Name, "//手続名称");
                    sinsei_info.EditWithXPath(procedure.ApplicationFormId, "//申請書属性情報/申請書様式ID");
                    sinsei_info.EditWithXPath(procedure.ApplicationFormVersion, "//申請書属性情報/申請書様式バージョン");
                    sinsei_info.EditWithXPath(procedure.ApplicationFormName, "//申請書属性情報/申請書様式名称");
                    // The form file name is ApplicationFormId plus _01.xml, so F gives F_01.xml.
                    // The same name is passed to AddAttachedFile below and rebuilt in the
                    // management loop, so all three must agree.
                    sinsei_info.EditWithXPath(procedure.ApplicationFormId + "_01.xml", "//申請書属性情報/申請書ファイル名称");
                    sinsei_info.AddAttachedFile(procedure.ApplicationFormId + "_01.xml");
                    
                    //ようはここで署名している
                    sinsei_info.Sign(xml_dsig_key, output_path);
                    // Each component is signed before it is saved, with the same key for every
                    // document.
                    sinsei_info.Save(output_path);

                    // The management loop uses this form name as the key that identifies the
                    // application form entry.
                    sinsei_dic.Add(procedure.ApplicationFormName, sinsei_info);

                    //CSVを添付書類として配置する
                    File.Copy(options.CsvFile, output_path + Path.DirectorySeparatorChar + Path.GetFileName(options.CsvFile));
                    // The input CSV was copied into output_path just above. File.Copy throws if a
                    // file with that name is already there.
                    EgovXmlDocument csv_info = new EgovXmlDocument();
                    csv_info.GenerateAttachmentComponentInfo();
                    csv_info.EditWithXPath(procedure.AgencyId, "//手続番号/受付行政機関ID");
                    // Attachment components take AttachedDocumentId as 手続ID, whereas the form
                    // component uses ApplicationID and the management document uses Id.
                    csv_info.EditWithXPath(procedure.AttachedDocumentId, "//手続番号/手続ID");
                    csv_info.EditWithXPath(procedure.Name, "//手続名称");
                    csv_info.AddAttachedFile(Path.GetFileName(options.CsvFile));
                    csv_info.EditWithXPath("添付", "//添付書類属性情報/添付種別");
                    csv_info.EditWithXPath(Path.GetFileNameWithoutExtension(options.CsvFile), "//添付書類属性情報/添付書類名称");
                    csv_info.EditWithXPath(Path.GetFileName(options.CsvFile), "//添付書類属性情報/添付書類ファイル名称");
                    csv_info.EditWithXPath("1", "//添付書類属性情報/提出情報");
                    
                    csv_info.Sign(xml_dsig_key, output_path);
                    csv_info.Save(output_path);
                    // Keys are file names and Dictionary.Add throws on a duplicate, so an attached
                    // file with the same name as the CSV stops the run.
                    sinsei_dic.Add(Path.GetFileName(options.CsvFile), csv_info);

                    
                    // 添付ファイル
                    foreach(var i in options.AttachedFiles) 
                    {
                        // The copy does not overwrite, so two attachments with the same file name
                        // from different folders make this copy throw.
                        File.Copy(i, output_path + Path.DirectorySeparatorChar + Path.GetFileName(i));
                        EgovXmlDocument attachment_info = new EgovXmlDocument();
                        attachment_info.GenerateAttachmentComponentInfo();
                        attachment_info.EditWithXPath(procedure.AgencyId, "//手続番号/受付行政機関ID");
                        attachment_info.EditWithXPath(procedure.AttachedDocumentId, "//手続番号/手続ID");
                        attachment_info.EditWithXPath(procedure.Name, "//手続名称");
                        attachment_info.AddAttachedFile(Path.GetFileName(i));
                        attachment_info.EditWithXPath("添付", "//添付書類属性情報/添付種別");
                        attachment_info.EditWithXPath(Path.GetFileNameWithoutExtension(i), "//添付書類属性情報/添付書類名称");
                        attachment_info.EditWithXPath(Path.GetFileName(i), "//添付書類属性情報/添付書類ファイル名称");
                        attachment_info.EditWithXPath("1", "//添付書類属性情報/提出情報");
                        attachment_info.Sign(xml_dsig_key, output_path);
                        attachment_info.Save(output_path);
                        sinsei_dic.Add(Path.GetFileName(i), attachment_info);
                    }

                    // submission components
                    EgovXmlDocument sousin_info = new EgovXmlDocument();
                    sousin_info.GenerateComponentManagement();
                    sousin_info.EditWithXPath(procedure.AgencyId, "//手続番号/受付行政機関ID");
                    sousin_info.EditWithXPath(procedure.Id, "//手続番号/手続ID");
                    sousin_info.EditWithXPath(procedure.Name, "//管理情報/手続名称");
                    sousin_info.EditWithXPath(destination.Id, "//提出先情報/提出先識別子");
                    sousin_info.EditWithXPath(destination.Name, "//提出先情報/提出先名称");

                    // The form entry is listed under its name with its _01.xml file. Every other
                    // entry gets its file name without extension as the label and its file name as
                    // the value. Each entry also gets a second property that points to a kousei
                    // file name built from that document's date_time_string.
                    foreach (var i in sinsei_dic)
                    {
                        if (i.Key == procedure.ApplicationFormName)
                        {
                            sousin_info.AddAttachedProperty(i.Key, procedure.ApplicationFormId + "_01.xml");
                        }
                        else
                        {
                            sousin_info.AddAttachedProperty(Path.GetFileNameWithoutExtension(i.Key), i.Key);
                        }
                        sousin_info.AddAttachedProperty(i.Key + "の構成情報", "kousei" + i.Value.date_time_string + ".xml");
                    }

                    //申請者の情報
                    sousin_info.SetApplicant(applicant);

                    //できあがった相談窓口の情報
                    sousin_info.SetContact(syaroushi);

                    // Applicant and contact are set after all attached properties, and the result
                    // is saved into the same output_path.
                    sousin_info.Save(output_path);
                }
                else if (options.Mode == "zip_file")
                {
                   
                    // Shift-JIS is passed so that Japanese entry names are stored in that
                    // encoding.
                    using (var zip = new ZipFile(System.Text.Encoding.GetEncoding("shift_jis")))
                    {
                        zip.CompressionLevel = CompressionLevel.BestCompression;
                        // BestCompression trades speed for the smallest archive, and the whole
                        // SetDir tree is added.
                        zip.AddDirectory(options.SetDir);
                        // The zip is written inside the folder it compresses; a name such as a.zip
                        // results in SetDir/a.zip.
                        zip.Save(options.SetDir + Path.DirectorySeparatorChar + options.ZipFile);
                    }
                }
            }
        }
    }
}
