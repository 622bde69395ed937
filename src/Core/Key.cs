/*
 * Picks a signing certificate by showing a single-selection dialog over the current user's
 * personal store, limited to certificates whose validity period covers the current time. The
 * dialog opens as soon as a Key is constructed. GetPrivateKey reads that certificate's private key
 * and throws if the selection was cancelled.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SigsamConsole.Core
{
    class Key
    {
        public X509Certificate2 certificate;

        public Key(){
            SelectFromStore();
        }

        public AsymmetricAlgorithm GetPrivateKey(){
            return certificate.PrivateKey;
        }

        private void SelectFromStore(){
            X509Store store = new X509Store(
                StoreName.My
                , StoreLocation.CurrentUser
            );
                
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Collection collection = store.Certificates;

            // 現在有効な証明書に絞り込む
            X509Certificate2Collection diff = collection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

            // 署名用証明書を一覧から選択する
            X509Certificate2Collection select = X509Certificate2UI.SelectFromCollection(diff, "証明書の選択", "署名用の証明書を選んでください。", X509SelectionFlag.SingleSelection);

            // If the user cancels, the collection is empty and certificate stays null.
            if (select.Count > 0){
                certificate = select[0];
            }

            store.Close();
        }
    }
}
