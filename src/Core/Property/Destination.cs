/*
 * Plain Id and Name pair that DestinationMap fills from CSV columns 0 and 1.
 */
namespace SigsamConsole.Core.Property
{
    class Destination
    {
        private string id;
        private string name;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
