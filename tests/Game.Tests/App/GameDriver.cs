using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Firebase;
using Firebase.Auth;
using Firebase.Firestore;
using PrinoNo.AssFramework.Runtime.App.Screens;
using PrinoNo.EnumLib.Runtime.Model;
using SelviVio.Runtime.Core.Models.Users.Utils;
using SelviVio.Runtime.Core.Services.Content;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using static Game.Tests.App.AppDriver;
using Object = UnityEngine.Object;

namespace Game.Tests.App
{
    /// <summary>
    /// Takes the program from its start into the event's world as a user would: language, guest or log in, the
    /// first event (40001), the badge, a preset avatar, the connecting screen, until the gameplay screen shows.
    /// </summary>
    public static class GameDriver
    {
        public const long EventId = 40001;
        public const string Email = "player@example.org";
        public const string Password = "secret1";
        public const string Name = "Ann";

        /// <summary>
        /// The seconds that the connecting screen takes before the player is placed.
        /// </summary>
        public const float ConnectingSeconds = 13f;

        public static FirebaseFirestore Server => FirebaseFirestore.GetInstance(FirebaseApp.Create(new AppOptions(), Guid.NewGuid().ToString()));

        public static void Put(string path, Dictionary<string, object> fields) => Server.Document(path).SetAsync(fields).Wait();

        /// <summary>
        /// The role mask that holds the given roles (PlayerRoleIds), as the program counts them.
        /// </summary>
        public static long Roles(params int[] roleIds) => PlayerRolesUtil.AddRoles(roleIds, 0);

        /// <summary>
        /// Enters the game as a guest, or, with a role mask, as a signed-in user (Email, Name) whose account's
        /// entry for the event gives that mask (accountsEvents/{email}/events/{event}.StartPlayerRolesMask).
        /// `server` changes the server's data after the shipped data is in; `toGameplay` false stops at the
        /// connecting screen.
        /// </summary>
        public static void EnterGame(long? rolesMask = null, Action server = null, bool toGameplay = true)
        {
            if (rolesMask.HasValue) SeedUser(rolesMask.Value);
            EnterAvatars(rolesMask.HasValue, server);
            Click("selectModeSubview/buttonPredefinedMode");
            Click("predefinedAvatarSubview/buttonNext");
            if (toGameplay) EngineLoop.RunFor(ConnectingSeconds);
        }

        /// <summary>
        /// Goes as far as the avatar customization screen (the badge made with the name and the policy ticked).
        /// </summary>
        public static void EnterAvatars(bool signedIn = false, Action server = null)
        {
            EnterBadge(signedIn, server);
            if (!signedIn) Type("badgeItemPrefab#1/input", Name);
            Click("BadgeScreen/togglePolicy");
            Click("BadgeScreen/buttonNext");
        }

        /// <summary>
        /// Goes as far as the badge screen of the event, as a guest or as the user that SeedUser made.
        /// </summary>
        public static void EnterBadge(bool signedIn = false, Action server = null)
        {
            Boot(server);
            Click("SelectLanguageScreen/buttonNext");
            if (signedIn)
            {
                Click("WelcomeScreen/buttonLogIn");
                Fill("LogInScreen/buttonNext", ("LogInScreen/inputFieldEmail", Email), ("LogInScreen/inputFieldPass", Password));
            }
            else Click("WelcomeScreen/buttonAsGuest");
            Click("eventItemPrefab(Clone)#1/buttonGo");
            EngineLoop.Frames(10);
        }

        /// <summary>
        /// An account made earlier (e-mail verified, named) with the given role mask for the event.
        /// </summary>
        public static string SeedUser(long rolesMask, string email = Email, string name = Name)
        {
            FirebaseUser user = FirebaseAuth.GetAuth(FirebaseApp.Create(new AppOptions(), email)).CreateUserWithEmailAndPasswordAsync(email, Password).Result;
            FirebaseAuth.SetEmailVerified(email, true);
            Put("accounts/" + user.UserId, new Dictionary<string, object> { ["Name"] = name, ["Position"] = "", ["Company"] = "", ["CustomPhotoUrl"] = "" });
            Put("accountsEvents/" + email + "/events/" + EventId, new Dictionary<string, object> { ["EventId"] = EventId, ["StartPlayerRolesMask"] = rolesMask });
            return user.UserId;
        }

        /// <summary>
        /// The active screen of the type, or null.
        /// </summary>
        public static T ActiveScreen<T>() where T : BaseScreen => Object.FindObjectOfType<T>();

        /// <summary>
        /// The active subview (popups among them) of the type, or null; `inactive` finds a hidden one too.
        /// </summary>
        public static T ActiveSubview<T>(bool inactive = false) where T : BaseSubview => Object.FindObjectOfType<T>(inactive);

        /// <summary>
        /// Each active subview of the type.
        /// </summary>
        public static T[] ActiveSubviews<T>() where T : BaseSubview => Object.FindObjectsOfType<T>();

        /// <summary>
        /// Lets the given seconds of frames pass.
        /// </summary>
        public static void Wait(float seconds) => EngineLoop.RunFor(seconds);

        /// <summary>
        /// Presses a key for one frame, then lets a few frames pass.
        /// </summary>
        public static void Press(KeyCode key)
        {
            Start.Program.PressKey(key);
            EngineLoop.Frames(FramesPerAction);
        }
    }

    /// <summary>
    /// The program's static state as a new process holds it: the engine keeps statics for the process, and the
    /// program's statics (models, services, pools, static events) outlive a test, while the engine's objects don't.
    /// </summary>
    public static class ProgramStatics
    {
        private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Every static field of the program's types back to its default, then each type initializer run again. A
        /// static event keeps only the handlers that type initializers add. A read-only field keeps its object
        /// (compiled code may hold it): a collection or an object of the program's own gets the new content.
        /// </summary>
        public static void Reset()
        {
            var handlers = new Dictionary<FieldInfo, Delegate>();
            foreach (FieldInfo field in Fields.Value.Where(f => !f.IsInitOnly && typeof(Delegate).IsAssignableFrom(f.FieldType)))
                if (field.GetValue(null) is Delegate d)
                    handlers[field] = Delegate.Combine(d.GetInvocationList().Where(h => InitialHandlers.Value.Contains(h.Method)).ToArray());
            var held = Fields.Value.Where(f => f.IsInitOnly && !f.FieldType.IsValueType).Select(f => (field: f, value: f.GetValue(null)))
                .Where(p => p.value != null && !(p.value is Delegate || p.value is string || p.value is MemberInfo || p.value is UnityEngine.Object)).ToList();

            foreach (FieldInfo field in Fields.Value.Where(f => !f.IsInitOnly))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            foreach (Type type in InitOrder.Value)
                RunTypeInitializer(type.TypeInitializer);

            foreach (var (field, value) in held)
            {
                object fresh = field.GetValue(null);
                if (fresh == value) continue;
                if (fresh != null && fresh.GetType() == value.GetType() && (value.GetType().Assembly == typeof(ContentService).Assembly
                        || value.GetType().Namespace?.StartsWith("System.Collections", StringComparison.Ordinal) == true))
                    CopyInto(value, fresh);
                SetReadOnly(field, value);
            }
            foreach (var pair in handlers) pair.Key.SetValue(null, pair.Value);
        }

        private static void CopyInto(object target, object source)
        {
            if (target is Array array)
            {
                Array.Copy((Array)source, array, Math.Min(array.Length, ((Array)source).Length));
                return;
            }
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(target, f.GetValue(source));
        }

        // Reflection runs a type initializer only once; a call from compiled code runs it again.
        private static void RunTypeInitializer(ConstructorInfo initializer)
        {
            var method = new DynamicMethod("Init", null, System.Type.EmptyTypes, initializer.Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Call, initializer);
            il.Emit(OpCodes.Ret);
            ((Action)method.CreateDelegate(typeof(Action)))();
        }

        private static void SetReadOnly(FieldInfo field, object value)
        {
            var method = new DynamicMethod("Set", null, new[] { typeof(object) }, field.Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Castclass, field.FieldType);
            il.Emit(OpCodes.Stsfld, field);
            il.Emit(OpCodes.Ret);
            ((Action<object>)method.CreateDelegate(typeof(Action<object>)))(value);
        }

        private static Module GameModule => typeof(ContentService).Module;

        /// <summary>
        /// The program's types, and the closed generic types of its own that its code names (as bases, or in a
        /// method body, also one generic method deep: PoolPrefabs.Get&lt;MeshRenderer&gt; names PrefabPreset&lt;MeshRenderer&gt;).
        /// </summary>
        private static readonly Lazy<Type[]> Types = new Lazy<Type[]>(() =>
        {
            Type[] types = GameModule.Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
            var closed = new HashSet<Type>();
            var methods = new HashSet<MethodBase>();
            foreach (Type type in types)
            {
                for (Type b = type.BaseType; b != null; b = b.BaseType) Add(closed, b);
                foreach (MethodBase method in type.GetMethods(Statics | BindingFlags.Instance).Cast<MethodBase>().Concat(type.GetConstructors(Statics | BindingFlags.Instance)))
                    foreach (MemberInfo member in Named(method, null, null))
                    {
                        Add(closed, member as Type ?? member.DeclaringType);
                        if (member is MethodInfo m && m.IsGenericMethod && !m.ContainsGenericParameters && m.Module == GameModule) methods.Add(m);
                    }
            }
            foreach (MethodInfo method in methods)
                foreach (MemberInfo member in Named(((MethodInfo)method).GetGenericMethodDefinition(), method.DeclaringType.GetGenericArguments(), method.GetGenericArguments()))
                    Add(closed, member as Type ?? member.DeclaringType);
            return types.Concat(closed).ToArray();
        });

        private static void Add(HashSet<Type> closed, Type type)
        {
            if (type != null && type.IsGenericType && !type.ContainsGenericParameters && type.Module == GameModule) closed.Add(type);
        }

        /// <summary>
        /// The members that a method body names (each 4-byte token of a member, type or method instance).
        /// </summary>
        private static IEnumerable<MemberInfo> Named(MethodBase method, Type[] typeArguments, Type[] methodArguments) =>
            NamedBy(method, typeArguments, methodArguments).Select(p => p.member);

        /// <summary>
        /// As Named, each member with the byte before its token (the opcode when the token is an operand).
        /// </summary>
        private static IEnumerable<(MemberInfo member, byte op)> NamedBy(MethodBase method, Type[] typeArguments, Type[] methodArguments)
        {
            byte[] il;
            try { il = method.GetMethodBody()?.GetILAsByteArray(); }
            catch (Exception) { yield break; }
            if (il == null) yield break;
            for (int i = 1; i + 4 <= il.Length; i++)
            {
                int token = BitConverter.ToInt32(il, i);
                int table = token >> 24;
                if (table != 0x0A && table != 0x1B && table != 0x2B && table != 0x04 && table != 0x06) continue;
                MemberInfo member = null;
                try { member = method.Module.ResolveMember(token, typeArguments, methodArguments); }
                catch (Exception) { }
                if (member != null) yield return (member, il[i - 1]);
            }
        }

        /// <summary>
        /// The type initializers in the order that a new process runs them: the runtime runs one at the first use of
        /// its type, so each runs after those of the types that it uses (through the methods that it calls, and
        /// through the types that these name as generic arguments: `new T()` in Singleton&lt;AgoraService&gt;). A
        /// type met again while its own initializer waits is used as it stands, as the runtime does.
        /// </summary>
        private static readonly Lazy<Type[]> InitOrder = new Lazy<Type[]>(() =>
        {
            var initialized = new HashSet<Type>(Types.Value.Where(t => t.TypeInitializer != null && !ReadsSceneNames(t)));
            var order = new List<Type>();
            var visited = new HashSet<Type>();
            var uses = new Dictionary<MethodBase, (List<Type> types, List<MethodBase> calls)>();

            (List<Type> types, List<MethodBase> calls) Uses(MethodBase method)
            {
                if (uses.TryGetValue(method, out var found)) return found;
                var types = new List<Type>();
                var calls = new List<MethodBase>();
                Type[] typeArguments = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
                Type[] methodArguments = method is MethodInfo m && m.IsGenericMethod ? m.GetGenericArguments() : null;
                MethodBase body = method is MethodInfo g && g.IsGenericMethod ? g.GetGenericMethodDefinition() : method;
                foreach (var (member, op) in NamedBy(body, typeArguments, methodArguments))
                {
                    Type type = member as Type ?? member.DeclaringType;
                    if (type == null) continue;
                    types.Add(type);
                    if (type.IsGenericType) types.AddRange(type.GetGenericArguments());
                    if (member is MethodInfo generic && generic.IsGenericMethod) types.AddRange(generic.GetGenericArguments());
                    // call, callvirt, newobj: a body that runs as well.
                    if (member is MethodBase callee && callee.Module == GameModule && (op == 0x28 || op == 0x6F || op == 0x73)) calls.Add(callee);
                }
                return uses[method] = (types, calls);
            }

            void Visit(Type type)
            {
                if (!visited.Add(type)) return;
                var methods = new HashSet<MethodBase>();
                var pending = new Stack<MethodBase>();
                pending.Push(type.TypeInitializer);
                while (pending.Count > 0)
                {
                    MethodBase method = pending.Pop();
                    if (!methods.Add(method)) continue;
                    var (types, calls) = Uses(method);
                    foreach (Type used in types)
                        if (initialized.Contains(used)) Visit(used);
                    calls.ForEach(pending.Push);
                }
                order.Add(type);
            }

            foreach (Type type in Types.Value.Where(initialized.Contains)) Visit(type);
            return order.ToArray();
        });

        private static readonly Lazy<FieldInfo[]> Fields = new Lazy<FieldInfo[]>(() => Types.Value.Where(t => !ReadsSceneNames(t))
            .SelectMany(t => t.GetFields(Statics)).Where(f => !f.IsLiteral).ToArray());

        /// <summary>
        /// A type whose initializer reads the names that the scene holds (EnumModel) runs it at its first use, inside a
        /// scene, in a new process; run here it would read no scene, so it keeps what its first use read.
        /// </summary>
        private static bool ReadsSceneNames(Type type) => type.TypeInitializer != null
            && Named(type.TypeInitializer, type.IsGenericType ? type.GetGenericArguments() : null, null).Any(m => m.DeclaringType == typeof(EnumModel));

        /// <summary>
        /// The methods whose address a type initializer takes (ldftn), i.e. the handlers that it subscribes.
        /// </summary>
        private static readonly Lazy<HashSet<MethodBase>> InitialHandlers = new Lazy<HashSet<MethodBase>>(() =>
        {
            var methods = new HashSet<MethodBase>();
            foreach (Type type in Types.Value.Where(t => !t.IsGenericType))
            {
                byte[] il = type.TypeInitializer?.GetMethodBody()?.GetILAsByteArray();
                for (int i = 0; il != null && i + 5 < il.Length; i++)
                    if (il[i] == 0xFE && il[i + 1] == 0x06)
                        try { methods.Add(type.Module.ResolveMethod(BitConverter.ToInt32(il, i + 2))); }
                        catch (ArgumentException) { }
            }
            return methods;
        });
    }
}
