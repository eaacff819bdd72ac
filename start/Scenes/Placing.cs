using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PrinoNo.AssFramework.Runtime.App;
using PrinoNo.AssFramework.Runtime.App.Screens;
using PrinoNo.AssFramework.Runtime.App.Screens.ScreensManager;
using PrinoNo.CoreLib.Runtime.Attributes;
using PrinoNo.UILib.Runtime.Components.Graphics;
using SelviVio.Runtime.Activities.Modules.Communication.Components.Visualizers;
using SelviVio.Runtime.Activities.Modules.Contacts.Components.Items;
using SelviVio.Runtime.App.Components;
using SelviVio.Runtime.App.Screens.Game.Admin.Subviews;
using SelviVio.Runtime.Core.Modules.Localization.Components.Localizers;
using SelviVio.Runtime.Core.Services.Loading.Components;
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// Places the parts of a later scene (apps, screens, subviews, modules, holders) as the scene file holds them.
    /// The [AutoSet] fields, those of the data that a component holds among them, hold the object's own components,
    /// as the editor sets them. A field that points at a part placed by the scene's table points at that one object;
    /// a field that points at a subview of its own gets one as a child, hidden unless it is a HUD subview.
    /// SceneBuilder fills the rest. Roots stay inactive until Activate, so every object wakes with the whole scene in
    /// place, as on a load.
    /// </summary>
    internal sealed class Placing
    {
        static readonly MethodInfo PlaceTyped = typeof(Placing).GetMethod(nameof(PlaceAs), BindingFlags.Instance | BindingFlags.NonPublic);
        static Type[] _gameTypes;
        static int _prefabs;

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
            });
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
                if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) continue;
                var type = field.FieldType;
                var current = field.GetValue(component);
                if (IsPart(type) && (current == null || current is UnityEngine.Object o && o == null))
                {
                    field.SetValue(component, _placed.FirstOrDefault(type.IsInstanceOfType) ?? Own(type, component.transform, Name(field)));
                }
                else if (type.IsArray && IsPart(type.GetElementType()) && (current == null || ((Array)current).Length == 0))
                {
                    var parts = Concrete(type.GetElementType(), type.GetElementType().Namespace).Select(t => Own(t, component.transform, t.Name)).ToArray();
                    var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                    Array.Copy(parts, array, parts.Length);
                    field.SetValue(component, array);
                }
            }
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
