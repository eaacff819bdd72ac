/*
 * Exercises the Firebase service with Firebase as used by the tests, initialising the service anew
 * for each test. The areas covered are authentication failures and their message ids, email
 * verification, account documents per user, claiming user ids, the events open to the user, and
 * the server clock. Run hands a service call its success and failure callbacks and asserts that
 * exactly one fired before the call returned. Every call tested this way must therefore finish its
 * callback synchronously. SignUp builds on Run, and Exists reads documents directly through the
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Firebase;
using Firebase.Auth;
using PrinoNo.FirebaseLib.Runtime;
using PrinoNo.FirebaseLib.Runtime.Model.Data;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;
using SelviVio.Runtime.Core.Constants;
using SelviVio.Runtime.Core.Models.Local;
using SelviVio.Runtime.Core.Models.Local.Data;
using SelviVio.Runtime.Core.Modules.Localization;
using SelviVio.Runtime.Core.Services.Firebase;
using SelviVio.Runtime.Core.Services.Firebase.Model.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class FirebaseServiceTests : EngineTest
    {
        private const string Password = "secret1";
        /// <summary>
        /// The ids/user document. Tests read its used child to see which ids were claimed, and its
        /// map child to see which auth user holds which id.
        /// </summary>
        private static readonly DocumentRefData UserIds = FirebaseWrapper.CollectionRef("ids").Child("user");

        public FirebaseServiceTests() => FirebaseService.Init();

        /// <summary>
        /// The local special values hold the last user id the service assigned or claimed, and
        /// tests also seed it before a request.
        /// </summary>
        private static SpecialValuesData Special => LocalModel.GetOrInit<SpecialValuesData>(DataIds.SpecialValues);

        /// <summary>
        /// Returns the failure, or null on success. The XOR fails when neither callback ran or both
        /// did.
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
        /// Creates the account with the shared password and can mark its email verified. Creating
        /// it leaves that user signed in, so the auth user id returned is the new user's.
        /// </summary>
        private static string SignUp(string email, bool verified = true)
        {
            Assert.Null(Run((ok, fail) => FirebaseService.CreateUser(email, Password, ok, fail)));
            if (verified) FirebaseAuth.SetEmailVerified(email, true);
            return FirebaseWrapper.AuthUserId;
        }

        /// <summary>
        /// True only if Get runs its callback before returning, which the tests take to mean the
        /// document exists.
        /// </summary>
        private static bool Exists(DocumentRefData doc)
        {
            var found = false;
            FirebaseWrapper.Get<Dictionary<string, object>>(doc, _ => found = true);
            return found;
        }

        /// <summary>
        /// The known account is created in every case. A wrong password gives ReloginRequired, and
        /// an unknown email gives AccountNotRegistered for sign-in and for reset. Signing up again
        /// with different letter case still counts as already registered.
        /// </summary>
        [Theory]
        [InlineData("SignIn", "known@mail.com", "wrong-pass", "lnch.ReloginRequired")]
        [InlineData("SignIn", "nobody@mail.com", Password, "lnch.AccountNotRegistered")]
        [InlineData("SignUp", "Known@Mail.com", Password, "lnch.AccountAlreadyRegistered")]
        [InlineData("Reset", "nobody@mail.com", null, "lnch.AccountNotRegistered")]
        public void AuthFailures_MapToMessages(string call, string email, string password, string message)
        {
            SignUp("known@mail.com");
            FirebaseService.SignOut();

            var fail = Run((ok, onFail) =>
            {
                if (call == "SignIn") FirebaseService.SignIn(email, password, ok, onFail);
                else if (call == "SignUp") FirebaseService.CreateUser(email, password, ok, onFail);
                else FirebaseService.SendPasswordReset(email, ok, onFail);
            });

            Assert.Equal(message, LocalizationModule.GetLocalizationId(fail.Value));
            // No auth user is signed in after any of these failures.
            Assert.False(FirebaseService.ExistAuthUser);
        }

        [Fact]
        public void UnverifiedEmail_IsReported_VerifiedSignInIsStamped()
        {
            var userId = SignUp("late@mail.com", false);
            FirebaseService.SignOut();
            var stamp = FirebaseWrapper.CollectionRef("signInTimestamps").Child(userId);
            // The stamp document is deleted first, so finding it at the end shows the verified
            // sign-in wrote it.
            FirebaseWrapper.Delete(stamp, null);

            // The unverified sign-in fails but leaves the auth user signed in, and that is what
            // lets SendEmailVerification succeed next.
            Assert.Equal(FirebaseFail.UserEmailNotVerified, Run((ok, fail) => FirebaseService.SignIn("late@mail.com", Password, ok, fail)));
            Assert.True(FirebaseService.ExistAuthUser);
            Assert.Null(Run((ok, fail) => FirebaseService.SendEmailVerification(ok, fail)));

            FirebaseService.SignOut();
            FirebaseAuth.SetEmailVerified("late@mail.com", true);
            // A mixed-case email signs in, and AuthEmail holds the lower-case form.
            Assert.Null(Run((ok, fail) => FirebaseService.SignIn("Late@Mail.com", Password, ok, fail)));
            Assert.Equal("late@mail.com", FirebaseService.AuthEmail);
            Assert.True(Exists(stamp));
        }

        [Fact]
        public void Account_PerAuthUser_DeleteRemovesUser()
        {
            var first = SignUp("first@mail.com");
            // A new user has no account document yet, so RequestAccount reports ResultIsNull until
            // SetAccount writes one.
            Assert.Equal(FirebaseFail.ResultIsNull, Run((ok, fail) => FirebaseService.RequestAccount(ok, fail)));
            FirebaseService.Account.Name = "Ann";
            Assert.Null(Run((ok, fail) => FirebaseService.SetAccount(ok, fail)));

            SignUp("second@mail.com");
            // The second user gets ResultIsNull, so it does not see the first user's document.
            Assert.Equal(FirebaseFail.ResultIsNull, Run((ok, fail) => FirebaseService.RequestAccount(ok, fail)));

            // Signs in without callbacks, and the next call expects the sign-in to be finished
            // already.
            FirebaseService.SignIn("first@mail.com", Password, null);
            Assert.Null(Run((ok, fail) => FirebaseService.RequestAccount(ok, fail)));
            Assert.Equal("Ann", FirebaseService.Account.Name);

            // Deleting removes both the account document and the auth user, so signing in again
            // fails with UserNotFound.
            Assert.Null(Run((ok, fail) => FirebaseService.DeleteAccount(ok, fail)));
            Assert.False(Exists(FirebaseWrapper.CollectionRef("accounts").Child(first)));
            Assert.Equal(FirebaseFail.UserNotFound, Run((ok, fail) => FirebaseService.SignIn("first@mail.com", Password, ok, fail)));
        }

        [Fact]
        public void UserId_ClaimedOnce_TakenSkipped_AnonymousOnlyFound_OfflineFails()
        {
            var first = SignUp("first@mail.com");
            // Seeded with 40000. The first claim keeps that id and records it under used and under
            // this auth user's map entry.
            Special.LastUserId = 40000;
            Assert.Null(Run((ok, fail) => FirebaseService.RequestUserId(ok, fail)));
            Assert.Equal(40000, Special.LastUserId);
            Assert.True(Exists(UserIds.Child("used").Child(40000)) && Exists(UserIds.Child("map").Child(first)));

            SignUp("second@mail.com");
            // A different user cannot take the used 40000 and is given another id.
            Assert.Null(Run((ok, fail) => FirebaseService.RequestUserId(ok, fail)));
            Assert.NotEqual(40000, Special.LastUserId);

            FirebaseService.SignIn("first@mail.com", Password, null);
            Special.LastUserId = 5;
            // The first user gets 40000 back from its map entry, replacing the seeded 5.
            Assert.Null(Run((ok, fail) => FirebaseService.RequestUserId(ok, fail)));
            Assert.Equal(40000, Special.LastUserId);

            FirebaseService.SignOut();
            Special.LastUserId = 50000;
            // With no one signed in, the request succeeds but keeps the seeded 50000 and marks
            // nothing as used.
            Assert.Null(Run((ok, fail) => FirebaseService.RequestUserId(ok, fail)));
            Assert.Equal(50000, Special.LastUserId);
            Assert.False(Exists(UserIds.Child("used").Child(50000)));

            FirebaseApp.Offline = true;
            // Offline fails with Unavailable and leaves the last id unchanged.
            Assert.Equal(FirebaseFail.Unavailable, Run((ok, fail) => FirebaseService.RequestUserId(ok, fail)));
            Assert.Equal(50000, Special.LastUserId);
        }

        [Fact]
        public void AvailableEvents_ActualGen1_PrivateOnlyIfInvited()
        {
            // Event 1 is public, actual and of generation 1; events 2 and 3 are private; event 4
            // is not actual; event 5 is of generation 2. Only actual generation-1 events qualify,
            // and a private one only with an invitation.
            foreach (var (id, isPrivate, actual, generation) in new[] { (1, false, true, 1), (2, true, true, 1), (3, true, true, 1), (4, false, false, 1), (5, false, true, 2) })
                FirebaseService.SetEvent(new EventData { EventId = id, IsPrivate = isPrivate, IsActual = actual, EventsGeneration = generation, ContentStepsAddress = "steps-" + id }, null);
            // An invitation to event 2 for the guest email, carrying a start roles mask of 6 and a
            // special name.
            FirebaseService.SetAccountEvent("guest@mail.com", new AccountEventData { EventId = 2, StartPlayerRolesMask = 6, SpecialName = "Host Ann" }, null);

            Assert.Null(Run((ok, fail) => FirebaseService.RequestAvailableEvents(ok, fail)));
            // Signed out, only the public event 1 is available.
            Assert.Equal(new[] { 1 }, FirebaseService.AvailableEvents.Select(e => e.EventId));

            // A sign-up in different letter case still matches the lower-case invitation, which
            // adds event 2 but not event 3.
            SignUp("Guest@Mail.com");
            FirebaseService.Account.Name = "Ann";
            FirebaseService.Account.Position = "CTO";
            Assert.Null(Run((ok, fail) => FirebaseService.RequestAvailableEvents(ok, fail)));
            Assert.Equal(new[] { 1, 2 }, FirebaseService.AvailableEvents.Select(e => e.EventId).OrderBy(i => i));

            // For the invited event, the special name replaces the account name, and the
            // invitation's mask and email are used while the position comes from the account. The
            // open event uses the account name and mask 0.
            var invited = FirebaseService.CreateStartEventData(FirebaseService.AvailableEvents.First(e => e.EventId == 2));
            Assert.Equal(("Host Ann", "CTO", 6L, "steps-2", "guest@mail.com"),
                (invited._userName, invited._userPosition, invited._userPlayerRolesMask, invited._contentStepsAddress, invited._userEmail));
            var open = FirebaseService.CreateStartEventData(FirebaseService.AvailableEvents.First(e => e.EventId == 1));
            Assert.Equal(("Ann", 0L), (open._userName, open._userPlayerRolesMask));
        }

        [Fact]
        public void ServerTime_AdvancesByRealTime()
        {
            FirebaseService.RequestServerTime();
            // Read right after the request, so the reply is expected to have arrived already.
            var received = FirebaseService.GetServerTime();

            EngineLoop.RunFor(2f);

            Assert.True(FirebaseService.WasServerTimeReceived);
            // The server time must be within a minute of the machine clock, and after two seconds
            // of engine time the delta equals 2 when rounded to one decimal place.
            Assert.InRange(received - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -60d, 60d);
            Assert.Equal(2f, FirebaseService.GetDeltaFromServerTime(received), 1);
        }
    }
}
