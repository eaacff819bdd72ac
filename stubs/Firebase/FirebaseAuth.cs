// Stand-in for Firebase Authentication (Firebase.Auth): e-mail/password accounts kept in memory; create, sign in,
// sign out, reset and verification mails (nothing is sent), delete; errors carry the AuthError code.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Auth
{
    public enum AuthError
    {
        /// <summary>
        /// Only these codes exist here, and after Failure = 1 they are numbered in a row, unlike
        /// the SDK's AuthError, whose longer list gives them other numbers; compare them by name,
        /// not by number.
        /// </summary>
        Failure = 1,
        InvalidEmail,
        MissingEmail,
        MissingPassword,
        WeakPassword,
        WrongPassword,
        UserNotFound,
        EmailAlreadyInUse,
        RequiresRecentLogin
    }

    internal sealed class Account
    {
        public string Email;
        public string Password;
        public string UserId;
        public bool EmailVerified;
    }

    public sealed class FirebaseAuth
    {
        private static readonly Dictionary<FirebaseApp, FirebaseAuth> Instances = new Dictionary<FirebaseApp, FirebaseAuth>();
        private static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();

        private FirebaseUser _currentUser;

        private EventHandler _stateChanged;

        // As the real SDK does, a listener is told the current state once when it is added.
        public event EventHandler StateChanged
        {
            add
            {
                _stateChanged += value;
                value?.Invoke(this, EventArgs.Empty);
            }
            remove => _stateChanged -= value;
        }

        public FirebaseUser CurrentUser
        {
            get { lock (FirebaseApp.Sync) return _currentUser; }
        }

        public static FirebaseAuth GetAuth(FirebaseApp app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            lock (FirebaseApp.Sync)
            {
                if (!Instances.TryGetValue(app, out FirebaseAuth auth))
                {
                    auth = new FirebaseAuth();
                    Instances.Add(app, auth);
                }
                return auth;
            }
        }

        /// <summary>
        /// This runs to its end before returning, so the caller gets a task that is already
        /// complete or faulted; the SDK's task finishes later, off the calling thread.
        /// </summary>
        public async Task<FirebaseUser> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            FirebaseUser user;
            lock (FirebaseApp.Sync)
            {
                string key = CheckEmail(email);
                if (string.IsNullOrEmpty(password)) throw Error(AuthError.MissingPassword, "The password is missing.");
                if (password.Length < 6) throw Error(AuthError.WeakPassword, "The password must be 6 characters long or more.");
                if (Accounts.ContainsKey(key)) throw Error(AuthError.EmailAlreadyInUse, "The e-mail address is already in use by another account.");
                Account account = new Account { Email = key, Password = password, UserId = Guid.NewGuid().ToString("N").Substring(0, 28) };
                Accounts.Add(key, account);
                user = new FirebaseUser(account);
            }
            SetCurrentUser(user);
            return user;
        }

        public async Task<FirebaseUser> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            FirebaseUser user;
            lock (FirebaseApp.Sync)
            {
                string key = CheckEmail(email);
                if (string.IsNullOrEmpty(password)) throw Error(AuthError.MissingPassword, "The password is missing.");
                if (!Accounts.TryGetValue(key, out Account account)) throw Error(AuthError.UserNotFound, "There is no user with this e-mail address.");
                if (account.Password != password) throw Error(AuthError.WrongPassword, "The password is wrong.");
                user = new FirebaseUser(account);
            }
            SetCurrentUser(user);
            return user;
        }

        public void SignOut()
        {
            SetCurrentUser(null);
        }

        public async Task SendPasswordResetEmailAsync(string email)
        {
            lock (FirebaseApp.Sync)
            {
                if (!Accounts.ContainsKey(CheckEmail(email))) throw Error(AuthError.UserNotFound, "There is no user with this e-mail address.");
            }
        }

        // Stand-in only: marks the account's e-mail address as verified (or not), as following the mailed link would.
        public static void SetEmailVerified(string email, bool verified)
        {
            lock (FirebaseApp.Sync)
            {
                if (!Accounts.TryGetValue((email ?? string.Empty).Trim().ToLowerInvariant(), out Account account))
                    throw new InvalidOperationException("There is no account for " + email);
                account.EmailVerified = verified;
            }
        }

        // Stand-in only: puts an account that the server already holds (as an accounts import does), under its own id.
        public static void ImportAccount(string email, string password, string userId, bool emailVerified)
        {
            lock (FirebaseApp.Sync)
            {
                string key = CheckEmail(email);
                Accounts[key] = new Account { Email = key, Password = password, UserId = userId, EmailVerified = emailVerified };
            }
        }

        internal static void ResetStore()
        {
            foreach (FirebaseAuth auth in Instances.Values) auth._currentUser = null;
            Instances.Clear();
            Accounts.Clear();
        }

        internal static bool Exists(Account account)
        {
            return Accounts.TryGetValue(account.Email, out Account stored) && stored == account;
        }

        internal static void Remove(Account account)
        {
            List<FirebaseAuth> signedOut = new List<FirebaseAuth>();
            lock (FirebaseApp.Sync)
            {
                Accounts.Remove(account.Email);
                foreach (FirebaseAuth auth in Instances.Values)
                {
                    if (auth._currentUser != null && auth._currentUser.Account == account)
                    {
                        auth._currentUser = null;
                        signedOut.Add(auth);
                    }
                }
            }
            foreach (FirebaseAuth auth in signedOut) auth._stateChanged?.Invoke(auth, EventArgs.Empty);
        }

        internal static FirebaseException Error(AuthError error, string message)
        {
            return new FirebaseException((int)error, message);
        }

        internal static void ThrowIfOffline()
        {
            if (FirebaseApp.Offline) throw Error(AuthError.Failure, "A network error occurred.");
        }

        private static string CheckEmail(string email)
        {
            ThrowIfOffline();
            if (string.IsNullOrWhiteSpace(email)) throw Error(AuthError.MissingEmail, "The e-mail address is missing.");
            string key = email.Trim().ToLowerInvariant();
            int at = key.IndexOf('@');
            if (at <= 0 || at != key.LastIndexOf('@') || at == key.Length - 1 || key.IndexOf(' ') >= 0)
                throw Error(AuthError.InvalidEmail, "The e-mail address is badly formatted.");
            return key;
        }

        private void SetCurrentUser(FirebaseUser user)
        {
            bool changed;
            lock (FirebaseApp.Sync)
            {
                changed = _currentUser?.Account != user?.Account;
                _currentUser = user;
            }
            if (changed) _stateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class FirebaseUser
    {
        internal readonly Account Account;

        internal FirebaseUser(Account account)
        {
            Account = account;
        }

        public string Email => Account.Email;
        public string UserId => Account.UserId;

        public bool IsEmailVerified
        {
            // This reads the account's flag live, so a change made through SetEmailVerified shows
            // at once, whereas the SDK's user keeps the value it had until it is reloaded.
            get { lock (FirebaseApp.Sync) return Account.EmailVerified; }
        }

        public async Task DeleteAsync()
        {
            // A deletion never fails with RequiresRecentLogin here, however old the sign-in is;
            // the SDK can refuse a deletion that way.
            lock (FirebaseApp.Sync) CheckExists();
            FirebaseAuth.Remove(Account);
        }

        public async Task SendEmailVerificationAsync()
        {
            lock (FirebaseApp.Sync) CheckExists();
        }

        private void CheckExists()
        {
            FirebaseAuth.ThrowIfOffline();
            if (!FirebaseAuth.Exists(Account)) throw FirebaseAuth.Error(AuthError.UserNotFound, "The user was deleted.");
        }
    }
}
