/*
 * Holds one procedure record as sixteen independent string values, each read and written through a
 * plain public property with no validation, conversion or link between fields. Objects start empty
 * from the parameterless constructor and are filled one property at a time by the code that builds
 * them, so any subset may be set, in any order.
 */
namespace SigsamConsole.Core.Property
{
    /// <summary>
    /// 手続きのデータを保持するプロパティです
    /// </summary>
    class Procedure
    {
        #region Variable

        /// <summary>
        /// Every backing field stays null until its setter runs, since nothing initialises them.
        /// </summary>
        private string category;

        private string id;

        private string name;

        private string applicationDataFormat;

        private string agencyId;

        private string applicationFormName;

        private string applicationId;

        private string applicationFormId;

        private string applicationFormVersion;

        private string attachedDocumentName;

        private string attachedDocumentId;

        private string feeInfo;

        private string inquiryInfo;

        private string destination;

        private string maximumNumberOfMembers;

        private string dataSize;
        #endregion Variable

        #region Propertys

        public string Category
        {
            get { return this.category; }
            // Setters accept null or empty strings unchanged, and a later assignment simply
            // replaces the earlier value.
            set { category = value; }
        }

        public string Id
        {
            get { return this.id; }
            set { id = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { name = value; }
        }

        public string ApplicationDataFormat
        {
            get { return this.applicationDataFormat; }
            set { applicationDataFormat = value; }
        }

        public string AgencyId
        {
            get { return this.agencyId; }
            set { agencyId = value; }
        }

        public string ApplicationFormName
        {
            get { return this.applicationFormName; }
            set { applicationFormName = value; }
        }

        /// <summary>
        /// This property name ends in a capital ID, unlike Id, AgencyId and the other id
        /// properties, so any lookup by property name must use this exact casing.
        /// </summary>
        public string ApplicationID
        {
            get { return this.applicationId; }
            set { applicationId = value; }
        }

        public string ApplicationFormId
        {
            get { return this.applicationFormId; }
            set { applicationFormId = value; }
        }

        public string ApplicationFormVersion
        {
            get { return this.applicationFormVersion; }
            set { applicationFormVersion = value; }
        }

        public string AttachedDocumentName
        {
            get { return this.attachedDocumentName; }
            set { attachedDocumentName = value; }
        }

        public string AttachedDocumentId
        {
            get { return this.attachedDocumentId; }
            set { attachedDocumentId = value; }
        }

        public string FeeInfo
        {
            get { return this.feeInfo; }
            set { feeInfo = value; }
        }

        public string InquiryInfo
        {
            get { return this.inquiryInfo; }
            set { inquiryInfo = value; }
        }

        public string Destination
        {
            get { return this.destination; }
            set { destination = value; }
        }

        public string MaximumNumberOfMembers
        {
            get { return this.maximumNumberOfMembers; }
            // Kept as raw text even though it reads as a count: nothing parses it, so empty or
            // non-numeric strings are stored as given and callers must convert them and handle
            // failure themselves.
            set { maximumNumberOfMembers = value; }
        }

        public string DataSize
        {
            get { return this.dataSize; }
            // Like the member limit, stored as text with no unit or range check.
            set { dataSize = value; }
        }

        /// <summary>
        /// Leaves all sixteen values null, and callers then set only the properties they need.
        /// </summary>
        public Procedure()
        {
        }

        #endregion Propertys
    }
}
