using System.Collections.Generic;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;

namespace Start
{
    /// <summary>
    /// The engine's part at launch: the server data that the start ships, the later scenes, the first scene.
    /// </summary>
    public static class Startup
    {
        private static int _seeds;

        public static void Boot()
        {
            SeedServer();
            SeedAccounts();
            LaterScenes.Register();
            FirstScene.Build();
        }

        /// <summary>
        /// Puts the shipped documents (path -> fields) into the in-memory Firestore, as the server holds them.
        /// </summary>
        public static void SeedServer()
        {
            var firestore = FirebaseFirestore.GetInstance(FirebaseApp.Create(new AppOptions(), "server" + ++_seeds));
            foreach (var document in JObject.Parse(ShippedData.ReadText("firestore.json")).Properties())
                firestore.Document(document.Name).SetAsync(Plain(document.Value)).Wait();
        }

        /// <summary>
        /// Puts the shipped sign-in accounts (auth.json) into the Auth stand-in, as the server holds them; their
        /// documents (accounts/{uid}, accountsEvents/{email}) are in the shipped documents.
        /// </summary>
        public static void SeedAccounts()
        {
            foreach (JToken account in JArray.Parse(ShippedData.ReadText("auth.json")))
                FirebaseAuth.ImportAccount((string)account["Email"], (string)account["Password"], (string)account["UserId"], (bool)account["EmailVerified"]);
        }

        private static object Plain(JToken token)
        {
            switch (token)
            {
                case JObject map:
                    var fields = new Dictionary<string, object>();
                    foreach (var field in map.Properties()) fields[field.Name] = Plain(field.Value);
                    return fields;
                case JArray list:
                    var items = new List<object>();
                    foreach (var item in list) items.Add(Plain(item));
                    return items;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
