/*
 * Plain property bag for a person and their organization; each property is backed by its own
 * private field, with no checks. EgovXmlDocument.SetProperties reads the name, kana, position,
 * corporation, department, zip code, address, phone, fax and email values to fill the applicant or
 * contact entries. Applicant and ContactInformation add nothing, so either can be passed wherever
 * a Person is expected.
 */
namespace SigsamConsole.Core.Property
{
    public class Person
    {
        private string id;
        private string last_name;
        private string last_name_kana;
        private string first_name;
        private string first_name_kana;
        private string position;
        private string corporation_name;
        private string corporation_name_kana;
        private string department_name;
        private string department_name_kana;
        /// <summary>
        /// OfficeName, OfficeNameKana, OfficeNumber and OfficeKigou are not read by SetProperties,
        /// so they never reach the applicant or contact XML.
        /// </summary>
        private string office_name;
        private string office_name_kana;
        private string office_number;
        private string office_kigou;
        private string zip_code;
        private string address;
        private string address_kana;
        private string phone;
        private string fax;
        private string email;
        /// <summary>
        /// JpgPath and PdfPath are only stored here; SetProperties does not read them.
        /// </summary>
        private string jpg_path;
        private string pdf_path;

        /// <summary>
        /// Id is not written into the XML by SetProperties.
        /// </summary>
        public string Id{
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// LastName and FirstName are written together as one 氏名 value, last name first. The kana
        /// pair goes to 氏名フリガナ in the same order.
        /// </summary>
        public string LastName{
            get { return last_name; }
            set { last_name = value; }
        }
        public string LastNameKana{
            get { return last_name_kana; }
            set { last_name_kana = value; }
        }
        public string FirstName{
            get { return first_name; }
            set { first_name = value; }
        }
        public string FirstNameKana{
            get { return first_name_kana; }
            set { first_name_kana = value; }
        }
        public string Position{
            get { return position; }
            set { position = value; }
        }
        public string CorporationName{
            get { return corporation_name; }
            set { corporation_name = value; }
        }
        public string CorporationNameKana{
            get { return corporation_name_kana; }
            set { corporation_name_kana = value; }
        }
        public string DepartmentName{
            get { return department_name; }
            set { department_name = value; }
        }
        public string DepartmentNameKana{
            get { return department_name_kana; }
            set { department_name_kana = value; }
        }
        public string OfficeName{
            get { return office_name; }
            set { office_name = value; }
        }
        public string OfficeNameKana{
            get { return office_name_kana; }
            set { office_name_kana = value; }
        }
        public string OfficeNumber{
            get { return office_number; }
            set { office_number = value; }
        }
        public string OfficeKigou{
            get { return office_kigou; }
            set { office_kigou = value; }
        }
        public string ZipCode{
            get { return zip_code; }
            set { zip_code = value; }
        }
        public string Address{
            get { return address; }
            set { address = value; }
        }
        public string AddressKana{
            get { return address_kana; }
            set { address_kana = value; }
        }
        public string Phone{
            get { return phone; }
            set { phone = value; }
        }
        public string Fax{
            get { return fax; }
            set { fax = value; }
        }
        public string Email{
            get { return email; }
            set { email = value; }
        }
        public string JpgPath{
            get { return jpg_path; }
            set { jpg_path = value; }
        }
        public string PdfPath{
            get { return pdf_path; }
            set { pdf_path = value; }
        }
    }

    /// <summary>
    /// Adds no members; SetApplicant takes any Person, so this type only names the role.
    /// </summary>
    public class Applicant : Person
    {

    }

    /// <summary>
    /// Like Applicant, it adds no members; it names the contact role passed to SetContact.
    /// </summary>
    class ContactInformation : Person
    {

    }
}
