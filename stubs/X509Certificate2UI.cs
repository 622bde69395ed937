// Stand-in for X509Certificate2UI.SelectFromCollection, the Windows certificate selection dialog,
// which Mono does not implement. It lists the certificates on the console and reads the chosen
// number from standard input; an empty or unknown answer returns an empty collection, as a
// cancelled dialog does.
namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            Console.WriteLine(title);
            Console.WriteLine(message);
            for (int i = 0; i < certificates.Count; i++)
            {
                Console.WriteLine((i + 1) + ": " + certificates[i].Subject + " (" + certificates[i].NotAfter.ToString("yyyy/MM/dd") + ")");
            }

            X509Certificate2Collection selected = new X509Certificate2Collection();
            int number;
            if (int.TryParse(Console.ReadLine(), out number) && number >= 1 && number <= certificates.Count)
            {
                selected.Add(certificates[number - 1]);
            }
            return selected;
        }
    }
}
