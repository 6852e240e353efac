// Stand-in of Android.Views.LayoutInflater: builds the views of src/Resources/layout/NAME.xml by
// their tags (short widget names or full class names), with ids from the app's Resource class.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly string[] Packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = AppResources.Name("Layout", resource) ?? throw new ArgumentException("no layout " + resource);
            var view = Build(AppResources.Xml("layout/" + name + ".xml").Root, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View Build(XElement element, ViewGroup parent)
        {
            XNamespace android = AppResources.AndroidNs;
            var tag = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            var type = FindType(tag) ?? throw new InvalidOperationException("no view class " + tag);
            // Views are built with their Context-only constructor, while Android calls the
            // (Context, AttributeSet) one. Here attributes reach a view only through Inflated.
            var view = (View)Activator.CreateInstance(type, Context);
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = AppResources.Id("Id", id.Substring(id.IndexOf('/') + 1));
            view.Visibility = (string)element.Attribute(android + "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            view.LayoutParameters = (parent ?? new ViewGroup(Context)).GenerateLayoutParams(Size(element.Attribute(android + "layout_width")), Size(element.Attribute(android + "layout_height")));
            view.Inflated(element);
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child, group));
            return view;
        }

        /// <summary>
        /// A dimension keeps only its leading digits, taken as pixels, so "16dp" gives 16. Android
        /// scales it by density, which would give 48 at this stub's density of 3.
        /// </summary>
        static int Size(XAttribute value) => (string)value switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            string s => int.TryParse(new string(s.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : ViewGroup.LayoutParams.WrapContent,
        };

        static Type FindType(string tag)
        {
            var names = tag.Contains('.') ? new[] { tag } : Packages.Select(p => p + tag).ToArray();
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && names.Any(n => string.Equals(n, t.FullName.Replace('+', '.'), StringComparison.OrdinalIgnoreCase)));
        }
    }
}
