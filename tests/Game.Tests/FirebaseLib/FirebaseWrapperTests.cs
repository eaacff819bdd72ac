/*
 * Drives FirebaseWrapper against Firebase stores that start empty for each test. It covers account
 * sign-up, sign-in, sign-out, password reset and deletion, and Firestore writes, reads, listings
 * and deletes by path. It also covers server time and Storage uploads. The constructor calls Init
 * with fixed app options before every test. The Run helpers turn the wrapper's success and failure
 * callbacks into a returned FirebaseFail, null on success, so each step reads as one assertion.
 * Setting FirebaseApp.Offline makes calls fail as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase;
using Firebase.Firestore;
using PrinoNo.FirebaseLib.Runtime;
using PrinoNo.FirebaseLib.Runtime.Model.Data;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using Xunit;

namespace Game.Tests.FirebaseLib
{
    /// <summary>
    /// Document shape for the Firestore tests. Through FirestoreProperty, Level is stored under the
    /// key lvl.
    /// </summary>
    [FirestoreData]
    public class ProfileData
    {
        [FirestoreProperty] public string Name { get; set; }
        [FirestoreProperty("lvl")] public int Level { get; set; }
    }

    public class FirebaseWrapperTests : EngineTest
    {
        private const string Known = "known@mail.com";
        private const string Password = "secret1";

        public FirebaseWrapperTests()
        {
            FirebaseWrapper.Init("game", new AppOptionsData { ApiKey = "key", DatabaseURL = string.Empty, StorageBucket = "bucket" });
        }

        /// <summary>
        /// Both callbacks only record the outcome, so they must run before the call returns. The
        /// XOR assertion requires exactly one of success or failure.
        /// </summary>
        private static FirebaseFail? Run(Action<Action, Action<FirebaseFail>> call)
        {
            FirebaseFail? fail = null;
            var succeeded = false;
            call(() => succeeded = true, f => fail = f);
            Assert.True(succeeded ^ fail.HasValue);
            return fail;
        }

        /// <summary>
        /// Also hands back the success value, but without the exactly-one check. If success is
        /// never reported, the result stays default(T).
        /// </summary>
        private static FirebaseFail? Run<T>(Action<Action<T>, Action<FirebaseFail>> call, out T result)
        {
            FirebaseFail? fail = null;
            var value = default(T);
            call(r => value = r, f => fail = f);
            result = value;
            return fail;
        }

        [Fact]
        public void SignUpSignOutSignInFollowTheAccount()
        {
            var authChanges = 0;
            Action onAuth = () => authChanges++;
            FirebaseWrapper.OnAuthState += onAuth;
            try
            {
                // The address is given in mixed case and is expected back lowercased.
                Assert.Null(Run((ok, fail) => FirebaseWrapper.CreateUser("New.User@Mail.com", Password, ok, fail)));
                var userId = FirebaseWrapper.AuthUserId;
                Assert.Equal("new.user@mail.com", FirebaseWrapper.AuthEmail);

                FirebaseWrapper.SignOut();
                Assert.False(FirebaseWrapper.ExistAuthUser);
                Assert.Equal(string.Empty, FirebaseWrapper.AuthEmail);

                // Sign-in is refused until the account's email is marked verified. It then
                // succeeds with the same user id as at sign-up.
                Assert.Equal(FirebaseFail.UserEmailNotVerified, Run((ok, fail) => FirebaseWrapper.SignIn("new.user@mail.com", Password, ok, fail)));
                Firebase.Auth.FirebaseAuth.SetEmailVerified("new.user@mail.com", true);
                Assert.Null(Run((ok, fail) => FirebaseWrapper.SignIn("new.user@mail.com", Password, ok, fail)));
                Assert.Equal(userId, FirebaseWrapper.AuthUserId);
                // Three auth-state notifications are expected across sign-up, sign-out and the two
                // sign-in attempts.
                Assert.Equal(3, authChanges);
            }
            finally
            {
                // Unsubscribing in finally stops the static event from counting into later tests,
                // even when an assertion fails.
                FirebaseWrapper.OnAuthState -= onAuth;
            }
        }

        [Theory]
        [InlineData("SignIn", Known, "wrong-pass", false, FirebaseFail.WrongPassword)]
        [InlineData("SignIn", "nobody@mail.com", Password, false, FirebaseFail.UserNotFound)]
        [InlineData("SignIn", Known, Password, true, FirebaseFail.Unavailable)]
        [InlineData("SignUp", Known, Password, false, FirebaseFail.EmailAlreadyInUse)]
        [InlineData("SignUp", "not-an-email", Password, false, FirebaseFail.InvalidEmail)]
        [InlineData("SignUp", "", Password, false, FirebaseFail.InvalidEmail)]
        [InlineData("SignUp", "weak@mail.com", "123", false, FirebaseFail.WeakPassword)]
        [InlineData("Reset", "nobody@mail.com", null, false, FirebaseFail.UserNotFound)]
        [InlineData("Delete", null, null, false, FirebaseFail.Unknown)]
        public void AuthFailuresMapToTheirFirebaseFail(string call, string email, string password, bool offline, FirebaseFail expected)
        {
            // Each case starts with the known account existing and nobody signed in, so DeleteUser
            // has no user and fails as Unknown. Offline, even the right password gives
            // Unavailable.
            Run((ok, fail) => FirebaseWrapper.CreateUser(Known, Password, ok, fail));
            FirebaseWrapper.SignOut();
            FirebaseApp.Offline = offline;

            var actual = Run((ok, fail) =>
            {
                switch (call)
                {
                    case "SignIn": FirebaseWrapper.SignIn(email, password, ok, fail); break;
                    case "SignUp": FirebaseWrapper.CreateUser(email, password, ok, fail); break;
                    case "Reset": FirebaseWrapper.SendPasswordReset(email, ok, fail); break;
                    default: FirebaseWrapper.DeleteUser(ok, fail); break;
                }
            });

            Assert.Equal(expected, actual);
        }

        [Fact]
        public void ResetMailAndDeleteSucceedForAnExistingAccount()
        {
            Run((ok, fail) => FirebaseWrapper.CreateUser(Known, Password, ok, fail));

            Assert.Null(Run((ok, fail) => FirebaseWrapper.SendPasswordReset(Known, ok, fail)));
            Assert.Null(Run((ok, fail) => FirebaseWrapper.DeleteUser(ok, fail)));
            Assert.False(FirebaseWrapper.ExistAuthUser);
            Assert.Equal(FirebaseFail.UserNotFound, Run((ok, fail) => FirebaseWrapper.SignIn(Known, Password, ok, fail)));
        }

        [Fact]
        public void DocumentsAreSetReadListedAndDeletedByTheirPath()
        {
            var players = FirebaseWrapper.CollectionRef("events").Child(7).Child("players");
            // Child takes numbers as well as strings, and segments join with slashes. Building the
            // same path twice yields the same reference object.
            Assert.Equal("events/7/players", players.Path);
            Assert.Same(players, FirebaseWrapper.CollectionRef("events").Child(7).Child("players"));

            Assert.Null(Run((ok, fail) => FirebaseWrapper.Set(players.Child("a"), new ProfileData { Name = "Ann", Level = 3 }, ok, fail)));
            Assert.Null(Run((ok, fail) => FirebaseWrapper.Set(players.Child("b"), new ProfileData { Name = "Bob", Level = 5 }, ok, fail)));

            Assert.Null(Run<ProfileData>((ok, fail) => FirebaseWrapper.Get(players.Child("a"), ok, fail), out var ann));
            Assert.Equal(("Ann", 3), (ann.Name, ann.Level));
            // Listing the collection gives its documents, here Ann then Bob.
            Assert.Null(Run<IEnumerable<ProfileData>>((ok, fail) => FirebaseWrapper.Get(players, ok, fail), out var all));
            Assert.Equal(new[] { "Ann", "Bob" }, all.Select(p => p.Name));

            Assert.Null(Run((ok, fail) => FirebaseWrapper.Delete(players.Child("a"), ok, fail)));
            // Reading a deleted document fails as ResultIsNull instead of succeeding with null.
            Assert.Equal(FirebaseFail.ResultIsNull, Run<ProfileData>((ok, fail) => FirebaseWrapper.Get(players.Child("a"), ok, fail), out _));
        }

        [Fact]
        public void ReadsOfflineFailAsUnavailable()
        {
            var doc = FirebaseWrapper.CollectionRef("offline").Child("doc");
            FirebaseApp.Offline = true;

            Assert.Equal(FirebaseFail.Unavailable, Run<ProfileData>((ok, fail) => FirebaseWrapper.Get(doc, ok, fail), out _));
            // Storage uploads fail the same way while offline.
            Assert.Equal(FirebaseFail.Unavailable, Run<string>((ok, fail) => FirebaseWrapper.PutFile(FirebaseWrapper.StorageRef("offline").Child("f.bin"), new byte[] { 1 }, new MetadataData(), ok, fail), out _));
        }

        [Fact]
        public void ServerTimeIsReadThroughAThrowawayDocument()
        {
            var times = FirebaseWrapper.CollectionRef("times");

            // The time must lie within a minute of the local clock. The document written to obtain
            // it is gone afterwards, as the empty listing of the collection shows.
            Assert.Null(Run<DateTimeOffset>((ok, fail) => FirebaseWrapper.GetServerTime(times, ok, fail), out var time));

            Assert.InRange(time, DateTimeOffset.UtcNow.AddMinutes(-1), DateTimeOffset.UtcNow.AddMinutes(1));
            Run<IEnumerable<ProfileData>>((ok, fail) => FirebaseWrapper.Get(times, ok, fail), out var left);
            Assert.Empty(left);
        }

        [Fact]
        public void PutFileGivesTheDownloadAddressOfTheStoredFile()
        {
            var file = FirebaseWrapper.StorageRef("avatars").Child("u1").Child("photo.png");

            Assert.Null(Run<string>((ok, fail) => FirebaseWrapper.PutFile(file, new byte[] { 1, 2, 3 }, new MetadataData { ContentType = "image/png" }, ok, fail), out var url));

            // The address ends with the bucket given to Init followed by the file's path.
            Assert.EndsWith("/bucket/avatars/u1/photo.png", url);
        }
    }
}
