using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Screens;
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.CoreLib.Runtime.Components.Activators;
using PrinoNo.CoreLib.Runtime.Components.Conditions;
using PrinoNo.CoreLib.Runtime.Components.ConditionsHandlers;
using PrinoNo.EnumLib.Runtime.Model.Interfaces;
using PrinoNo.UILib.Runtime.Components.Graphics;
using SelviVio.Runtime.Activities.Components;
using SelviVio.Runtime.Activities.Components.Conditions;
using SelviVio.Runtime.Activities.Components.Providers;
using SelviVio.Runtime.Activities.Modules;
using SelviVio.Runtime.Activities.Modules.Communication.Components.Items;
using SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.Communication.Subviews.Broadcast;
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;
using SelviVio.Runtime.Activities.Modules.Contacts.Model.Interfaces;
using SelviVio.Runtime.Activities.Modules.Contacts.Subviews;
using SelviVio.Runtime.Activities.Modules.Presentations.Components.Items;
using SelviVio.Runtime.Activities.Modules.Snowballs.Components;
using SelviVio.Runtime.Activities.Modules.Timer.Components;
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.App.Subviews;
using SelviVio.Runtime.Core.Components.Items;
using SelviVio.Runtime.Core.Models.Users.Data;
using SelviVio.Runtime.Core.Models.Users.Interfaces;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Subviews;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// Places the parts of a later scene (apps, screens, subviews, modules, holders) as the scene file holds them.
    /// The [AutoSet] fields, those of the data that a component holds among them, hold the object's own components,
    /// as the editor sets them. A field that points at a part placed by the scene's table points at that one object;
    /// a field that points at a subview of its own gets one as a child, hidden unless it is a HUD subview.
    /// SceneBuilder fills the rest. Items that no field points at stand where their callers find them: the user buttons
    /// in a panel about a user, the activities' HUD items on the game screen, the parts of Held in their holder.
    /// Roots stay inactive until Activate, so every object wakes with the whole scene in place, as on a load.
    /// </summary>
    internal sealed class Placing
    {
        static readonly MethodInfo PlaceTyped = typeof(Placing).GetMethod(nameof(PlaceAs), BindingFlags.Instance | BindingFlags.NonPublic);
        static Type[] _gameTypes;
        static int _prefabs;

        // The activities' items that the game screen shows beside the activities' slots.
        static readonly Type[] HudItems =
            { typeof(BroadcastButtonItem), typeof(CallAdminButtonItem), typeof(PresentationButtonItem), typeof(SnowballLauncher), typeof(TimerVisualizerItem) };

        // Parts that no field points at, in the object of a field of the part that holds them.
        static readonly (Type part, Type holder, string field)[] Held =
            { (typeof(TransmitAndBroadcastSubview), typeof(BroadcastTopSubview), "_containerDefault") };

        readonly List<Component> _placed = new List<Component>();
        readonly List<Component> _all = new List<Component>();
        readonly List<GameObject> _roots = new List<GameObject>();

        /// <summary>
        /// The concrete types of the program's parts, in a fixed order.
        /// </summary>
        public static Type[] GameTypes
        {
            get
            {
                if (_gameTypes != null) return _gameTypes;
                Type[] types;
                try { types = typeof(BaseApp).Assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                return _gameTypes = types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.Namespace != null)
                    .OrderBy(t => t.FullName, StringComparer.Ordinal).ToArray();
            }
        }

        public static IEnumerable<Type> Concrete(Type baseType, string namespacePrefix = null)
        {
            return GameTypes.Where(t => baseType.IsAssignableFrom(t) && (namespacePrefix == null || t.Namespace.StartsWith(namespacePrefix, StringComparison.Ordinal)));
        }

        /// <summary>
        /// The concrete types that the scenes hold in fields of the program's abstract component types.
        /// </summary>
        public static void AddSubstitutes()
        {
            SceneBuilder.Substitutes[typeof(BaseLoadingHelper)] = typeof(LoadingHelperUI);
            SceneBuilder.Substitutes[typeof(BaseTextLocalizer)] = typeof(TextProLocalizer);
            SceneBuilder.Substitutes[typeof(BaseStepIndicator)] = typeof(TextStepIndicator);
            SceneBuilder.Substitutes[typeof(BaseCircleGraphic)] = typeof(CircleRingGraphic);
            SceneBuilder.Substitutes[typeof(BaseUserVideoVisualizer)] = typeof(UserVideoVisualizerUI);
        }

        /// <summary>
        /// A root object of the scene, inactive until Activate.
        /// </summary>
        public Transform Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            _roots.Add(go);
            return go.transform;
        }

        /// <summary>
        /// A plain object grouping parts.
        /// </summary>
        public static Transform Node(string name, Transform parent)
        {
            var go = new GameObject(name);
            if (parent is RectTransform) go.AddComponent<RectTransform>();
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        static RectTransform RectNode(string name, Transform parent)
        {
            var rect = new GameObject(name).AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            return rect;
        }

        public T Place<T>(Transform parent, bool active = true, string name = null, Action<T> set = null) where T : Component
        {
            return (T)Place(typeof(T), parent, active, name, set == null ? (Action<Component>)null : c => set((T)c));
        }

        public Component Place(Type type, Transform parent, bool active = true, string name = null, Action<Component> set = null)
        {
            var component = Make(type, parent, active, name ?? type.Name, set);
            _placed.Add(component);
            return component;
        }

        /// <summary>
        /// Places the part unless the scene holds one of its type already.
        /// </summary>
        public Component PlaceOnce(Type type, Transform parent, bool active, string name = null)
        {
            return _all.FirstOrDefault(type.IsInstanceOfType) ?? Place(type, parent, active, name);
        }

        public T Find<T>() where T : Component
        {
            return (T)_all.FirstOrDefault(c => c is T);
        }

        public IEnumerable<T> All<T>() where T : Component
        {
            return _all.OfType<T>();
        }

        /// <summary>
        /// An app with its screens manager on a canvas and the given screens under it, hidden until the app shows them;
        /// each screen gets the subviews of its namespace.
        /// </summary>
        public Transform App<TApp>(IEnumerable<Type> screens, Func<Type, Transform> subviewsParent = null) where TApp : BaseApp
        {
            var app = Place<TApp>(null, false);
            _roots.Add(app.gameObject);
            var canvas = Canvas(app.transform);
            canvas.gameObject.AddComponent<DefaultScreensManager>();
            foreach (var screenType in screens.ToList())
            {
                var screen = Place(screenType, canvas, false);
                Subviews(screen.transform, screenType.Namespace, subviewsParent);
            }
            return canvas;
        }

        /// <summary>
        /// Every subview of the namespace that the scene does not hold yet, under the parent that the callback
        /// chooses (the given one by default).
        /// </summary>
        public void Subviews(Transform parent, string ns, Func<Type, Transform> parentFor = null)
        {
            foreach (var type in Concrete(typeof(BaseSubview), ns + "."))
            {
                if (_all.Any(type.IsInstanceOfType)) continue;
                var chosen = parentFor == null ? parent : parentFor(type) ?? parent;
                Place(type, chosen, IsShown(type));
            }
        }

        public static Transform Canvas(Transform parent)
        {
            var canvas = new GameObject("Canvas");
            canvas.AddComponent<RectTransform>();
            canvas.transform.SetParent(parent, false);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<CanvasScaler>();
            return canvas.transform;
        }

        /// <summary>
        /// Wakes the scene: every root becomes active, in order.
        /// </summary>
        public void Activate()
        {
            var hud = _all.OfType<ActivitiesSlots>().FirstOrDefault(s => Get<int>(s, "_slotsId") == GameScene.SlotsId("GameScreenSubviews"));
            if (hud != null) Items(HudItems, hud.transform.parent);
            foreach (var root in _roots) Complete(root);
            foreach (var root in _roots) root.SetActive(true);
        }

        // What the scene sets on the engine's own components: a scroll view scrolls a content of its own. A card
        // container waits inactive until a card is put in it. An admin tool's button is named after the tool.
        static void Complete(GameObject root)
        {
            foreach (var tool in root.GetComponentsInChildren<BaseAdminSubview>(true))
                Get<Button>(tool, "_buttonActivate").name = "button" + tool.name;
            foreach (var container in root.GetComponentsInChildren<CardsContainerItem>(true))
                container.gameObject.SetActive(false);
            foreach (var scroll in root.GetComponentsInChildren<ScrollRect>(true))
                if (scroll.content == null)
                {
                    scroll.viewport = RectNode("Viewport", scroll.transform);
                    scroll.content = RectNode("Content", scroll.viewport);
                }
        }

        /// <summary>
        /// A HUD subview shows with its screen; the other subviews wait until something shows them.
        /// </summary>
        public static bool IsShown(Type type)
        {
            return !IsPanel(type);
        }

        /// <summary>
        /// A part kept out of the scene, as a prefab is: its own subview fields point at its own children.
        /// </summary>
        public static Component Prefab(Type type, string name = null, Action<Component> set = null)
        {
            string path = "Start/Scenes/" + (++_prefabs) + "/" + (name ?? type.Name);
            Resources.Register(path, () =>
            {
                var root = new Placing().Make(type, null, IsShown(type), name ?? type.Name, set).gameObject;
                Complete(root);
                return root;
            });
            return (Component)Resources.Load(path, type);
        }

        Component Make(Type type, Transform parent, bool active, string name, Action<Component> set)
        {
            return (Component)PlaceTyped.MakeGenericMethod(type).Invoke(this, new object[] { parent, active, name, set });
        }

        Component PlaceAs<T>(Transform parent, bool active, string name, Action<Component> set) where T : Component
        {
            var component = SceneBuilder.Add<T>(parent, name, active, c =>
            {
                _all.Add(c);
                var own = c.GetComponents<Component>();
                AutoSetAttribute.ProcessAutoSet(c);
                foreach (var added in c.GetComponents<Component>().Except(own))
                {
                    AutoSetAttribute.ProcessAutoSet(added);
                    SceneBuilder.Fill(added);
                }
                set?.Invoke(c);
                Wire(c);
                // A panel about a user holds the buttons that act on the user it shows.
                if (c is BaseSubview && c is IUserIdProvider)
                    Items(Concrete(typeof(BaseUserButtonItem)), c.transform, item => Get<UserIdProviderData>(item, "_userIdProvider")._mode = UserIdProviderData.Mode.UseProviderInParent);
                Cards(c);
            });
            foreach (var (part, holder, field) in Held)
                if (holder.IsInstanceOfType(component)) Make(part, Get<GameObject>(component, field).transform, IsShown(part), part.Name, null);
            // Only a panel that covers the screen closes on a click on its background.
            if (component is BaseSubview subview && !IsPanel(component.GetType()))
            {
                var background = Get<Button>(subview, "_buttonBackground");
                if (background != null && background.transform.parent == subview.transform) UnityEngine.Object.DestroyImmediate(background.gameObject);
                SceneBuilder.Set(subview, "_buttonBackground", null);
            }
            return component;
        }

        static bool IsPanel(Type type)
        {
            return typeof(BaseAffectsInputSubview).IsAssignableFrom(type) && !typeof(BaseHudSubview).IsAssignableFrom(type);
        }

        // A subview field points at the part that the scene placed, or at a subview of the component's own.
        void Wire(Component component)
        {
            foreach (var field in SerializedFields(component.GetType()))
            {
                var type = field.FieldType;
                var current = field.GetValue(component);
                if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // A toggle kept as a prefab is labelled by a localizer on its own object.
                    if (type == typeof(Toggle) && current == null)
                        field.SetValue(component, Prefab(type, Name(field), toggle =>
                        {
                            toggle.gameObject.AddComponent<TextMeshProUGUI>();
                            AutoSetAttribute.ProcessAutoSet(toggle.gameObject.AddComponent<TextProLocalizer>());
                        }));
                    continue;
                }
                if (IsPart(type) && (current == null || current is UnityEngine.Object o && o == null))
                {
                    field.SetValue(component, _placed.FirstOrDefault(type.IsInstanceOfType) ?? Own(type, component.transform, Name(field)));
                }
                else if (Element(type) is Type element && IsPart(element) && (current == null || ((System.Collections.ICollection)current).Count == 0))
                {
                    var parts = Concrete(element, element.Namespace).Select(t => Own(t, component.transform, t.Name)).ToArray();
                    var array = Array.CreateInstance(element, parts.Length);
                    Array.Copy(parts, array, parts.Length);
                    field.SetValue(component, type.IsArray ? array : Activator.CreateInstance(type, array));
                }
                else if (type == typeof(ActivityIdProvider) && current == null && Module(component.GetType()) != null)
                {
                    // An activity's part takes the id of the activity of its module.
                    field.SetValue(component, component.gameObject.AddComponent(Concrete(type, Module(component.GetType())).First()));
                }
            }
        }

        static Type Element(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        // The namespace of the activity module that the type belongs to, or null.
        static string Module(Type type)
        {
            string modules = typeof(DefaultActivitiesModule).Namespace + ".";
            if (!type.Namespace.StartsWith(modules, StringComparison.Ordinal)) return null;
            return modules + type.Namespace.Substring(modules.Length).Split('.')[0] + ".";
        }

        /// <summary>
        /// Items of the types under the parent, one for each combination of the values of the item's own enum fields;
        /// an item of an activity module whose activities have state conditions shows only while one of them runs.
        /// </summary>
        void Items(IEnumerable<Type> types, Transform parent, Action<Component> set = null)
        {
            foreach (var type in types)
                foreach (var choice in Choices(type))
                {
                    string name = type.Name + string.Concat(choice.Select(c => c.value));
                    var holder = ShownWhileRunning(type, choice.Select(c => c.value.ToString()), parent, name);
                    var item = Make(type, holder ?? parent, holder == null, name, c =>
                    {
                        foreach (var (field, value) in choice) field.SetValue(c, value);
                        set?.Invoke(c);
                    });
                    if (holder != null) SceneBuilder.Set(holder.GetComponent<GameObjectsActivator>(), "_gameObjectsToActivate", new List<GameObject> { item.gameObject });
                }
        }

        static IEnumerable<List<(FieldInfo field, object value)>> Choices(Type type)
        {
            IEnumerable<List<(FieldInfo field, object value)>> choices = new[] { new List<(FieldInfo field, object value)>() };
            foreach (var field in SerializedFields(type).Where(f => f.FieldType.IsEnum))
                choices = choices.SelectMany(c => Enum.GetValues(field.FieldType).Cast<object>().Select(v => c.Append((field, v)).ToList())).ToList();
            return choices;
        }

        // The holder shows the item while an activity runs whose condition's name holds the item's first word and the
        // names of its values, as far as the module's conditions tell them apart.
        Transform ShownWhileRunning(Type item, IEnumerable<string> values, Transform parent, string name)
        {
            string module = Module(item);
            var conditions = module == null ? new List<Type>() : Concrete(typeof(BaseActivityStateCondition), module).ToList();
            // A module without them shows its items under its own conditions that point at no activity of their own.
            if (conditions.Count == 0 && module != null)
                conditions = Concrete(typeof(BaseCondition), module).Where(c => !typeof(IWithEnumAttributes).IsAssignableFrom(c)).ToList();
            if (conditions.Count == 0) return null;
            foreach (var word in values.Prepend(Regex.Match(item.Name, "^[A-Z][a-z]*").Value))
            {
                var named = conditions.Where(c => c.Name.Contains(word)).ToList();
                if (named.Count > 0) conditions = named;
            }
            return Make(typeof(ActivatorConditionsHandler), parent, true, name + "Shown", handler =>
            {
                foreach (var condition in conditions) handler.gameObject.AddComponent(condition);
                var container = handler.GetComponent<ConditionsContainer>();
                SceneBuilder.Set(container, "_mode", Enum.Parse(typeof(ConditionsContainer).GetNestedType("Mode", BindingFlags.NonPublic), "AnyNeedRespected"));
                SceneBuilder.Set(handler.GetComponent<GameObjectsActivator>(), "_gameObjectsToDeactivate", new List<GameObject>());
            }).transform;
        }

        // The contacts cards: a card activity has two cards to choose from, each showing the texts of the editor's
        // inputs (the sender's name and e-mail); the editor fits the chosen card in a rect.
        static void Cards(Component component)
        {
            if (component is ICardsProvider)
                SceneBuilder.Set(component, "_cardItemPrefabs", Enumerable.Range(1, 2).Select(i => (CardItem)Prefab(typeof(CardItem), "cardItem" + i, Card)).ToList());
            if (!(component is BaseCardSendSubview)) return;
            var inputs = new List<TMP_InputField>();
            foreach (var field in new[] { "_inputName", "_inputEmail" })
            {
                inputs.Add(SceneBuilder.Add<TMP_InputField>(component.transform, field.TrimStart('_')));
                SceneBuilder.Set(component, field, inputs.Last());
            }
            SceneBuilder.Set(component, "_inputs", inputs);
            SceneBuilder.Set(component, "_transformContainer", RectNode("transformContainer", component.transform));
        }

        static void Card(Component card)
        {
            card.gameObject.AddComponent<RectTransform>();
            SceneBuilder.Set(card, "_texts", new[] { "textName", "textEmail" }.Select(n => (TMP_Text)SceneBuilder.Add<TextMeshProUGUI>(card.transform, n)).ToList());
            SceneBuilder.Set(card, "_recordTextureSize", new Vector2Int(640, 360));
        }

        Component Own(Type type, Transform parent, string name)
        {
            var concrete = type.IsAbstract ? Concrete(type, type.Namespace).FirstOrDefault() : type;
            return concrete == null ? null : Make(concrete, parent, IsShown(concrete), name, null);
        }

        static bool IsPart(Type type)
        {
            return typeof(BaseSubview).IsAssignableFrom(type) || typeof(BaseScreen).IsAssignableFrom(type);
        }

        static string Name(FieldInfo field)
        {
            return field.Name.TrimStart('_');
        }

        /// <summary>
        /// The value of a serialized field, found through the base classes.
        /// </summary>
        public static T Get<T>(object target, string fieldName)
        {
            return (T)SerializedFields(target.GetType()).First(f => f.Name == fieldName).GetValue(target);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (var field in t.GetFields(flags))
                    if (!field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || Attribute.IsDefined(field, typeof(SerializeField))))
                        yield return field;
        }
    }
}
