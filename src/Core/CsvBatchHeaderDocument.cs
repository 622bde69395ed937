/*
 * Reads a Shift_JIS batch CSV and turns its header rows into one XML form, built on the
 * csv_general_slip.xml template. The constructor does all of the work in one pass. A row-by-row
 * state machine collects the submitter, office and date values. The first data row picks the
 * filing kind, and the number of data rows becomes the filing totals. The kind chooses a procedure
 * code that is looked up in procedure.csv, and the matched Procedure supplies the form id and
 * version written into the template and later the file name used by Save, so Save is only
 * meaningful after construction has filled procedure.
 */
using System;
using System.Linq;
using System.Text;
using CsvHelper;
using System.IO;
using System.Xml;
using SigsamConsole.Core.Property;
using SigsamConsole.Core.CsvClassMap;
using Microsoft.VisualBasic;

namespace SigsamConsole.Core
{
    /// <summary>
    /// Holds the built XML in xml_document and the matched procedure; both are filled only by the
    /// constructor.
    /// </summary>
    class CsvBatchHeaderDocument{
        XmlDocument xml_document = new XmlDocument();
        /// <summary>
        /// Public so callers can read the matched form id and version; it keeps this initial
        /// instance unless procedure.csv has a row whose Id equals the chosen code.
        /// </summary>
        public Procedure procedure = new Procedure();

        public CsvBatchHeaderDocument(string csv_path){
            // Every value starts empty. The ones that no CSV row or kind sets
            // (hihuyosha_ido_count, the kokunen_* counts, biko, tenpu_denshi, tenpu_nashi,
            // gyousei_kukaku_fugou) are still written to the XML, as empty elements.
            string code = "";
            string gunshiku_kigo = "";
            string jigyosho_kigo = "";
            string jigyosho_bango = "";
            string shikaku_syutoku_count = "";
            string hihuyosha_ido_count = "";
            string shikaku_soushitsu_count = "";
            string jusho_henkou_count = "";
            string getsuhen_count = "";
            string santei_kiso_count = "";
            string shouyo_count = "";
            string todokesho_goukei_count = "";
            string kokunen_shakai_shikaku_count = "";
            string kokunen_shakai_soushitsu_count = "";
            string kokunen_shakai_shibou_count = "";
            string kokunen_shakai_count = "";
            string biko = "";
            string postal_chiiki_code = "";
            string postal_kobetsu_code = "";
            string jusho_chiiki = "";
            string jigyosho_meisho = "";
            string jigyonushi_shimei = "";
            string tel_shigai = "";
            string tel_kyoku = "";
            string tel_bango = "";
            string sakusei_nen = "";
            string sakusei_tsuki = "";
            string sakusei_hi = "";
            string teishutsu_nen = "";
            string teishutsu_tsuki = "";
            string teishutsu_hi = "";
            string syaroushi_name = "";
            string tsuuchi_kibou = "";
            string tenpu_yusou = "";
            string tenpu_denshi = "";
            string tenpu_nashi = "";
            string gyousei_kukaku_fugou = "";
            string fd_tsuban = "";
            string teishutsumoto_id = "";
            string youshiki_tag = "";

            // The layout is positional, so header records are turned off and every row is read by
            // column index.
            CsvReader csvReader = new CsvReader(new StreamReader(csv_path, Encoding.GetEncoding("shift_jis")));
            csvReader.Configuration.HasHeaderRecord = false;
            // csv_flag is the parser state: "start" for the first row, "syaroushi" then "office"
            // for the two rows after a "[kanri]" marker, "data" after a "[data]" marker, and ""
            // while waiting for a marker.
            string csv_flag = "start";
            // count ends as the number of rows after the "[data]" marker; every such row counts
            // once, but only the first one decides the kind.
            int count = 0;
            string todoke_kind = "";

            while (csvReader.Read())
            {
                // The first row is always taken as the file header, whatever its first column
                // holds, and it must have at least four columns.
                if (csv_flag == "start")
                {
                    // Columns 1 to 3 of the header row hold the submitter id, the sequence number
                    // and the timestamp; column 0 is not read.
                    teishutsumoto_id = csvReader.Context.Record.ElementAt(1);
                    fd_tsuban = csvReader.Context.Record.ElementAt(2);
                    string time = csvReader.Context.Record.ElementAt(3);
                    // The timestamp is read as yyyyMMdd: "20190415" gives year 2019, month 4, day
                    // 15. With fewer than eight characters the day is taken from the month digits,
                    // so "201904" gives day 4. Fewer than six characters make Substring throw.
                    int gamon_year_int = int.Parse(time.Substring(0, 4));
                    int gamon_month_int = int.Parse(time.Substring(4, 2));
                    int gamon_hi_int = int.Parse(time.Length >= 8 ? time.Substring(6, 2) : time.Substring(4, 2));
                    // Worked example: 2019 becomes 31. The same converted date fills both the
                    // creation date and the submission date.
                    gamon_year_int -= 1988;
                    sakusei_nen = gamon_year_int.ToString();
                    sakusei_tsuki = gamon_month_int.ToString();
                    sakusei_hi = gamon_hi_int.ToString();
                    teishutsu_nen = gamon_year_int.ToString();
                    teishutsu_tsuki = gamon_month_int.ToString();
                    teishutsu_hi = gamon_hi_int.ToString();
                    csv_flag = "";

                }else if (csvReader.Context.Record.ElementAt(0) == "[kanri]")
                {
                    // The "[kanri]" test comes before the syaroushi and office branches, so a
                    // "[kanri]" row restarts that two-row sequence from any state.
                    csv_flag = "syaroushi";
                }
                else if (csv_flag == "syaroushi")
                {

                    // The row right after "[kanri]" holds only the submitter name in column 0. A
                    // "[data]" row arriving in this state would be taken as that name, because the
                    // "[data]" test sits later in the chain.
                    syaroushi_name = csvReader.Context.Record.ElementAt(0);
                    csv_flag = "office";
                }
                else if (csv_flag == "office")
                {

                    // The office row needs at least nine columns; column 8 holds the phone number.
                    gunshiku_kigo = csvReader.Context.Record.ElementAt(0);
                    jigyosho_kigo = csvReader.Context.Record.ElementAt(1);
                    jigyosho_bango = csvReader.Context.Record.ElementAt(2);
                    postal_chiiki_code = csvReader.Context.Record.ElementAt(3);
                    postal_kobetsu_code = csvReader.Context.Record.ElementAt(4);
                    jusho_chiiki = csvReader.Context.Record.ElementAt(5);
                    jigyosho_meisho = csvReader.Context.Record.ElementAt(6);
                    jigyonushi_shimei = csvReader.Context.Record.ElementAt(7);
                    string num = csvReader.Context.Record.ElementAt(8);
                    // The phone must have the form aa-bbbb-cccc, which splits into "aa", "bbbb"
                    // and "cccc". With fewer than two dashes, number[1] or number[2] throws
                    // IndexOutOfRangeException; any parts after the third are ignored.
                    string[] number = num.Split('-');
                    tel_shigai = number[0];
                    tel_kyoku = number[1];
                    tel_bango = number[2];

                    // The parser goes back to waiting, so any further rows are skipped until a
                    // "[data]" or another "[kanri]" marker.
                    csv_flag = "";

                }
                // 被保険者個人データ
                else if (csvReader.Context.Record.ElementAt(0) == "[data]")
                {
                    // The marker row itself is not counted.
                    csv_flag = "data";
                }
                else if (csv_flag == "data")
                {
                    if (count == 0) {

                        //被保険者取得届
                        if (csvReader.Context.Record.ElementAt(0) == "22007041")
                        {
                            todoke_kind = "取得";
                            // youshiki_tag later becomes the name of the element that carries all
                            // the form fields under DataRoot.
                            youshiki_tag = "A-360009-002_1";
                        }
                        //被保険者喪失届
                        if (csvReader.Context.Record.ElementAt(0) == "22017041")
                        {
                            todoke_kind = "喪失";
                            youshiki_tag = "A-360010-002_1";
                        }
                        //被保険者月変届
                        if (csvReader.Context.Record.ElementAt(0) == "22217041")
                        {
                            todoke_kind = "月変";
                            youshiki_tag = "A-360003-002_1";
                        }
                        //被保険者算定届
                        if (csvReader.Context.Record.ElementAt(0) == "22257041")
                        {
                            todoke_kind = "算定";
                            youshiki_tag = "A-360002-002_1";
                        }
                        //被保険者賞与届
                        if (csvReader.Context.Record.ElementAt(0) == "22657041")
                        {
                            todoke_kind = "賞与";
                            youshiki_tag = "A-360052-002_1";
                        }
                       
                        //被保険者住所変更届
                        if (csvReader.Context.Record.ElementAt(0) == "22187041")
                        {
                            todoke_kind = "住変";
                            youshiki_tag = "A-360140-002_1";
                        }

                    }
                    // Rows are counted even when the first row matched no kind.
                    count++;
                }
            }

            // The batch reader is released before procedure.csv is opened.
            csvReader.Dispose();

            // The kind picks which per-kind count field is filled and the procedure id looked up
            // below. An empty todoke_kind leaves code empty, so no procedure matches.
            if (todoke_kind == "取得")
            {
                // Only the count field for the chosen kind gets the row count. For example, three
                // data rows of kind 取得 give shikaku_syutoku_count "3", and the other per-kind
                // counts stay empty.
                shikaku_syutoku_count = count.ToString();
                code = "4950000005583000"; 
            }

            if ( todoke_kind == "喪失")
            {
                shikaku_soushitsu_count = count.ToString();
                code = "4950000005589000";
            }

            if (todoke_kind == "月変")
            {
                getsuhen_count = count.ToString();
                code = "4950000005562000";
            }


            if (todoke_kind == "算定")
            {
                santei_kiso_count = count.ToString();
                code = "4950000005558000";
            }

            if (todoke_kind == "賞与")
            {
                shouyo_count = count.ToString();
                code = "4950000005659000";
            }

            if (todoke_kind == "住変")
            {
                jusho_henkou_count = count.ToString();
                code = "4950000005724000";
            }

            // The total is set in every case, including when no kind matched.
            todokesho_goukei_count = count.ToString();
            // These two flags are fixed at "1" whatever the input holds.
            tsuuchi_kibou = "1";
            tenpu_yusou = "1";

            // 手続一覧から該当する手続を取得する
            CsvReader procedure_reader = new CsvReader(new StreamReader( AppDomain.CurrentDomain.BaseDirectory + "Data/Csv/procedure.csv", Encoding.GetEncoding("shift_jis")));
            procedure_reader.Configuration.RegisterClassMap<ProcedureMap>();
            // GetRecords reads lazily as the foreach advances, so the reader has to stay open
            // until the loop ends; that is why Dispose comes after it.
            var procedures = procedure_reader.GetRecords<Procedure>();
            // Every record is scanned. If several share the code, the last one wins; if none does,
            // procedure keeps its initial instance.
            foreach (Procedure tmp in procedures)
            {
                if (code == tmp.Id) {
                    procedure = tmp;
                }
            }
            procedure_reader.Dispose();
            // The template is read from the application base directory as one string and loaded
            // with PreserveWhitespace, so its layout survives into the saved file.
            StreamReader sr = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "Data/Xml/csv_general_slip.xml");
            string xml_text = sr.ReadToEnd();
            sr.Close();
            xml_document.PreserveWhitespace = true;
            xml_document.Load(new StringReader(xml_text));

            // Each SelectSingleNode here takes the first matching element anywhere in the
            // template. A missing element returns null, and the InnerText assignment then throws.
            XmlNode youshiid = xml_document.SelectSingleNode("//様式ID");
            youshiid.InnerText =  procedure.ApplicationFormId;
            XmlNode youshiki_version = xml_document.SelectSingleNode("//様式バージョン");
            youshiki_version.InnerText = procedure.ApplicationFormVersion;
            XmlNode stylesheet = xml_document.SelectSingleNode("//STYLESHEET");
            stylesheet.InnerText = procedure.ApplicationFormId + ".xsl"; 

            // All form fields become children of one element named after youshiki_tag. A tag that
            // is not a valid XML name makes CreateElement throw.
            XmlNode hokensha = xml_document.CreateElement(youshiki_tag);

            XmlNode teishutsumoto_id_node = xml_document.CreateElement("FD識別情報x提出元ID");
            teishutsumoto_id_node.InnerText = teishutsumoto_id;
            hokensha.AppendChild(teishutsumoto_id_node);

            XmlNode fd_tsuban_node = xml_document.CreateElement("FD識別情報xFD通番");
            fd_tsuban_node.InnerText = fd_tsuban;
            hokensha.AppendChild(fd_tsuban_node);

            // The date is split into separate 年, 月 and 日 children holding unpadded numbers, such
            // as "4" rather than "04".
            XmlNode sakuseinengappi = xml_document.CreateElement("作成年月日");
            XmlNode year_node = xml_document.CreateElement("年");
            XmlNode month_node = xml_document.CreateElement("月");
            XmlNode date_node = xml_document.CreateElement("日");
            year_node.InnerText = sakusei_nen;
            month_node.InnerText = sakusei_tsuki;
            date_node.InnerText = sakusei_hi;
            sakuseinengappi.AppendChild(year_node);
            sakuseinengappi.AppendChild(month_node);
            sakuseinengappi.AppendChild(date_node);
            hokensha.AppendChild(sakuseinengappi);

            XmlNode gunshiku_kigo_node = xml_document.CreateElement("事業所整理記号x郡市区記号");
            gunshiku_kigo_node.InnerText = gunshiku_kigo;
            hokensha.AppendChild(gunshiku_kigo_node);

            XmlNode jigyosho_kigo_node = xml_document.CreateElement("事業所整理記号x事業所記号");
            // StrConv with VbStrConv.Wide turns the narrow characters of the office code into
            // their wide forms; the other codes are written as read.
            jigyosho_kigo_node.InnerText = Strings.StrConv(jigyosho_kigo, VbStrConv.Wide, 0);
            hokensha.AppendChild(jigyosho_kigo_node);

            XmlNode jigyosho_bangou = xml_document.CreateElement("事業所番号");
            jigyosho_bangou.InnerText = jigyosho_bango;
            hokensha.AppendChild(jigyosho_bangou);


            // All per-kind counts are written whether filled or empty, so every kind produces the
            // same set of elements.
            XmlNode shikakushutoku = xml_document.CreateElement("届書総件数x資格取得届");
            shikakushutoku.InnerText = shikaku_syutoku_count;
            hokensha.AppendChild(shikakushutoku);

            XmlNode hihuyosha = xml_document.CreateElement("届書総件数x被扶養者異動届");
            hihuyosha.InnerText = hihuyosha_ido_count;
            hokensha.AppendChild(hihuyosha);

            XmlNode hokenshasoushitsu = xml_document.CreateElement("届書総件数x資格喪失届");
            hokenshasoushitsu.InnerText = shikaku_soushitsu_count;
            hokensha.AppendChild(hokenshasoushitsu);

            XmlNode jushohenkou = xml_document.CreateElement("届書総件数x住所変更届");
            jushohenkou.InnerText = jusho_henkou_count;
            hokensha.AppendChild(jushohenkou);


            XmlNode getsuheni = xml_document.CreateElement("届書総件数x月額変更届");
            getsuheni.InnerText = getsuhen_count;
            hokensha.AppendChild(getsuheni);



            XmlNode santeikiso = xml_document.CreateElement("届書総件数x算定基礎届");
            santeikiso.InnerText = santei_kiso_count;
            hokensha.AppendChild(santeikiso);


            XmlNode shouyoshiharai = xml_document.CreateElement("届書総件数x賞与支払届");
            shouyoshiharai.InnerText = shouyo_count;
            hokensha.AppendChild(shouyoshiharai);


            XmlNode todokesho = xml_document.CreateElement("届書総件数x届書合計");
            todokesho.InnerText = todokesho_goukei_count;



            hokensha.AppendChild(todokesho);

            XmlNode kokuhokenjyoryou3gousyutoku = xml_document.CreateElement("届書総件数x国年x第3号資格取得届");
            kokuhokenjyoryou3gousyutoku.InnerText = kokunen_shakai_shikaku_count;
            hokensha.AppendChild(kokuhokenjyoryou3gousyutoku);

            XmlNode kokuhokensoushitsu = xml_document.CreateElement("届書総件数x国年x第3号資格喪失届");
            kokuhokensoushitsu.InnerText = kokunen_shakai_soushitsu_count;
            hokensha.AppendChild(kokuhokensoushitsu);

            XmlNode kokuhokenshibou = xml_document.CreateElement("届書総件数x国年x第3号死亡届");
            kokuhokenshibou.InnerText = kokunen_shakai_shibou_count;
            hokensha.AppendChild(kokuhokenshibou);


            XmlNode kokuhokentodoke = xml_document.CreateElement("届書総件数x国年x届書合計");
            kokuhokentodoke.InnerText = kokunen_shakai_count;
            hokensha.AppendChild(kokuhokentodoke);

            XmlNode bikou = xml_document.CreateElement("備考");
            bikou.InnerText = biko;
            hokensha.AppendChild(bikou);

            XmlNode jigyosho_code_oya = xml_document.CreateElement("事業所所在地x郵便番号x親番号");
            jigyosho_code_oya.InnerText = postal_chiiki_code;
            hokensha.AppendChild(jigyosho_code_oya);

            XmlNode jigyosho_code_ko = xml_document.CreateElement("事業所所在地x郵便番号x子番号");
            jigyosho_code_ko.InnerText = postal_kobetsu_code;
            hokensha.AppendChild(jigyosho_code_ko);

            XmlNode jigyosho_jusho = xml_document.CreateElement("事業所所在地x住所");
            jigyosho_jusho.InnerText = jusho_chiiki;
            hokensha.AppendChild(jigyosho_jusho);

            XmlNode jigyosho_namae = xml_document.CreateElement("事業所名称");
            jigyosho_namae.InnerText = jigyosho_meisho;
            hokensha.AppendChild(jigyosho_namae);

            XmlNode jigyonushi_namae = xml_document.CreateElement("事業主氏名");
            jigyonushi_namae.InnerText = jigyonushi_shimei;
            hokensha.AppendChild(jigyonushi_namae);

            XmlNode tel_shigaikyokubango = xml_document.CreateElement("電話番号x市外局番");
            tel_shigaikyokubango.InnerText = tel_shigai;
            hokensha.AppendChild(tel_shigaikyokubango);

            XmlNode tel_kyokubango = xml_document.CreateElement("電話番号x局番");
            tel_kyokubango.InnerText = tel_kyoku;
            hokensha.AppendChild(tel_kyokubango);

            XmlNode tel_bango_node = xml_document.CreateElement("電話番号x番号");
            tel_bango_node.InnerText = tel_bango;
            hokensha.AppendChild(tel_bango_node);

            XmlNode todokedenengappi = xml_document.CreateElement("提出年月日");
            XmlNode todokedenengappi_year = xml_document.CreateElement("年");
            XmlNode todokedenengappi_month = xml_document.CreateElement("月");
            XmlNode todokedenegappi_date = xml_document.CreateElement("日");
            todokedenengappi_year.InnerText = teishutsu_nen;
            todokedenengappi_month.InnerText = teishutsu_tsuki;
            todokedenegappi_date.InnerText = teishutsu_hi;
            todokedenengappi.AppendChild(todokedenengappi_year);
            todokedenengappi.AppendChild(todokedenengappi_month);
            todokedenengappi.AppendChild(todokedenegappi_date);
            hokensha.AppendChild(todokedenengappi);

            XmlNode syaroushi = xml_document.CreateElement("社会保険労務士の提出代行者名");
            syaroushi.InnerText = syaroushi_name;
            hokensha.AppendChild(syaroushi);

            XmlNode tuuti_kibousyu = xml_document.CreateElement("通知書希望形式");
            tuuti_kibousyu.InnerText = tsuuchi_kibou;
            hokensha.AppendChild(tuuti_kibousyu);

            XmlNode yusou = xml_document.CreateElement("添付書類x郵送");
            yusou.InnerText = tenpu_yusou;
            hokensha.AppendChild(yusou);

            XmlNode denshi = xml_document.CreateElement("添付書類x電子");
            denshi.InnerText = tenpu_denshi;
            hokensha.AppendChild(denshi);

            XmlNode nasi = xml_document.CreateElement("添付書類xなし");
            nasi.InnerText = tenpu_nashi;
            hokensha.AppendChild(nasi);

            XmlNode gunshiku_fugou = xml_document.CreateElement("郡市区符号");
            gunshiku_fugou.InnerText = gyousei_kukaku_fugou;
            hokensha.AppendChild(gunshiku_fugou);


            // Xmit is added empty as the last child; the order of the AppendChild calls is the
            // child order in the output.
            XmlNode xmit = xml_document.CreateElement("Xmit");
            hokensha.AppendChild(xmit);
            // Without a leading slash, this XPath is evaluated from the document node, so it
            // matches only a root element named DataRoot; if there is none, the append throws.
            XmlNode dataroot = xml_document.SelectSingleNode("DataRoot");

            dataroot.AppendChild(hokensha);
        }
        
        /// <summary>
        /// Creates output_dir if needed (no error when it exists) and writes &lt;form id&gt;_01.xml
        /// inside it, so a second batch for the same form in the same directory overwrites the
        /// first.
        /// </summary>
        public void Save(string output_dir) {
            System.IO.Directory.CreateDirectory(output_dir);
            this.xml_document.Save(output_dir + Path.DirectorySeparatorChar + procedure.ApplicationFormId + "_01.xml");
        }
    }
}
