// Stand-in for MAUI's XAML compilation: InitializeComponent loads the class's own .xaml, embedded in its
// assembly, at run time: elements by xmlns, attributes and property elements, content properties,
// {Binding}, {StaticResource}, {x:Static}, x:Key and DataTemplate. A missing type, property, resource key
// or static member is an error, as in MAUI.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.Maui.Controls.Xaml;

/// <summary>
/// Finds the embedded .xaml whose x:Class equals the calling type's full name and applies it to the
/// view by reflection: attributes first, then property elements, then content children, each built
/// recursively, while resource dictionaries being filled form a lookup scope for StaticResource.
/// </summary>
public class XamlParseException(string message) : Exception(message);

public static class Extensions
{
	public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
	{
		var root = XDocument.Parse(FindXaml(callingType)).Root;
		new XamlReader().Apply(view, root);
		return view;
	}

	static string FindXaml(Type type)
	{
		var assembly = type.Assembly;
		foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
		{
			using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
			var text = reader.ReadToEnd();
			if ((string)XDocument.Parse(text).Root.Attribute(XamlReader.X + "Class") == type.FullName)
				return text;
		}
		throw new XamlParseException($"No embedded .xaml has x:Class=\"{type.FullName}\"");
	}
}

class XamlReader
{
	internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
	const string MauiUri = "http://schemas.microsoft.com/dotnet/2021/maui";
	const string ToolkitUri = "http://schemas.microsoft.com/dotnet/2022/maui/toolkit";

	static readonly Dictionary<string, string[]> _uris = new()
	{
		[MauiUri] = new[] { "Microsoft.Maui.Controls", "Microsoft.Maui.Graphics" },
		[ToolkitUri] = new[] { "CommunityToolkit.Maui.Behaviors", "CommunityToolkit.Maui.Views" },
	};

	readonly List<ResourceDictionary> _scope = new();

	public void Apply(object target, XElement element)
	{
		SetAttributes(target, element);
		var content = new List<XElement>();
		foreach (var child in element.Elements())
		{
			if (child.Name.LocalName.Contains('.'))
				SetPropertyElement(target, child);
			else
				content.Add(child);
		}
		if (content.Count > 0)
			SetContent(target, content);
	}

	object Build(XElement element, Type styleTarget = null)
	{
		var type = ResolveType(element.Name);
		if (type == typeof(DataTemplate))
		{
			var child = element.Elements().FirstOrDefault();
			// The template gets a fresh reader, so a StaticResource inside it sees only
			// application resources, whereas MAUI also resolves keys from the page around the
			// template.
			var reader = new XamlReader();
			return new DataTemplate(() => child == null ? null : reader.Build(child));
		}
		if (type == typeof(Style))
		{
			var targetType = ResolveTypeName((string)element.Attribute("TargetType"), element);
			var style = new Style();
			foreach (var setter in element.Elements())
				style.Setters.Add((Setter)Build(setter, targetType));
			return style;
		}
		if (type == typeof(Setter))
		{
			var property = FindBindableProperty(styleTarget, (string)element.Attribute("Property"))
				?? throw new XamlParseException($"No property, BindableProperty, or event found for \"{(string)element.Attribute("Property")}\" on {styleTarget}");
			return new Setter { Property = property, Value = Value((string)element.Attribute("Value"), element, property.ReturnType) };
		}
		if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value) && ContentProperty(type) == null)
			return ValueConverter.Convert(element.Value.Trim(), type);

		var instance = Activator.CreateInstance(type);
		if (instance is ResourceDictionary dictionary)
		{
			AddResources(dictionary, element.Elements());
			return dictionary;
		}
		Apply(instance, element);
		return instance;
	}

	void AddResources(ResourceDictionary dictionary, IEnumerable<XElement> items)
	{
		_scope.Insert(0, dictionary);
		foreach (var item in items)
		{
			var key = (string)item.Attribute(X + "Key") ?? throw new XamlParseException($"Resources need an x:Key: {item.Name.LocalName}");
			dictionary[key] = Build(item);
		}
		_scope.Remove(dictionary);
	}

	void SetAttributes(object target, XElement element)
	{
		foreach (var attribute in element.Attributes())
		{
			if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X)
				continue;
			var name = attribute.Name.LocalName;
			MemberRef member;
			if (name.Contains('.'))
			{
				var ns = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
				var owner = ResolveType(ns + name[..name.IndexOf('.')]);
				member = owner.IsInstanceOfType(target) ? FindMember(target.GetType(), name[(name.IndexOf('.') + 1)..]) : Attached(owner, name[(name.IndexOf('.') + 1)..]);
			}
			else
				member = FindMember(target.GetType(), name);
			var text = attribute.Value;
			if (member.Property != null && IsExtension(text, out var extension, out var args) && extension == "Binding")
			{
				if (target is not BindableObject bindable)
					throw new XamlParseException($"{name}: a binding needs a bindable object");
				bindable.SetBinding(member.Property, MakeBinding(args));
				continue;
			}
			SetMember(target, member, Value(text, element, member.Type));
		}
	}

	void SetPropertyElement(object target, XElement element)
	{
		var name = element.Name.LocalName;
		var owner = ResolveType(element.Name.Namespace + name[..name.IndexOf('.')]);
		var propertyName = name[(name.IndexOf('.') + 1)..];
		var member = owner.IsInstanceOfType(target) ? FindMember(target.GetType(), propertyName) : Attached(owner, propertyName);
		var children = element.Elements().ToList();
		var current = member.Get(target);
		var values = children.Select(c => Build(c)).ToList();
		if (values.Count == 1 && member.Type.IsInstanceOfType(values[0]))
			SetMember(target, member, values[0]);
		else if (current is IList list)
			values.ForEach(v => list.Add(v));
		else
			throw new XamlParseException($"Cannot assign {values.Count} items to {name}");
	}

	void SetContent(object target, List<XElement> children)
	{
		var name = ContentProperty(target.GetType()) ?? throw new XamlParseException($"{target.GetType().Name} has no content property");
		var member = FindMember(target.GetType(), name);
		var current = member.Get(target);
		var values = children.Select(c => Build(c)).ToList();
		if (current is IList list && !(values.Count == 1 && member.Type.IsInstanceOfType(values[0])))
			values.ForEach(v => list.Add(v));
		else if (values.Count == 1)
			SetMember(target, member, values[0]);
		else
			throw new XamlParseException($"{target.GetType().Name}.{name} takes one item");
	}

	static string ContentProperty(Type type) => type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

	static void SetMember(object target, MemberRef member, object value)
	{
		value = ValueConverter.Convert(value, member.Type);
		if (member.Property != null)
			((BindableObject)target).SetValue(member.Property, value);
		else if (member.Clr?.CanWrite == true)
			member.Clr.SetValue(target, value);
		else
			throw new XamlParseException($"Property {member.Name} is read-only");
	}

	object Value(string text, XElement context, Type type)
	{
		if (!IsExtension(text, out var extension, out var args))
			return ValueConverter.Convert(text, type);
		switch (extension)
		{
			case "StaticResource":
				var key = args[""];
				// A dictionary is in scope only while its own entries are built, so later
				// attributes cannot find keys from a page's Resources, which MAUI does find.
				foreach (var dictionary in _scope.Append(Application.Current?.Resources))
					if (dictionary != null && dictionary.TryGetValue(key, out var resource))
						return resource;
				throw new XamlParseException($"StaticResource not found for key {key}");
			case "x:Static":
				var member = args[""];
				var type2 = ResolveTypeName(member[..member.LastIndexOf('.')], context);
				var memberName = member[(member.LastIndexOf('.') + 1)..];
				const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
				// Only static properties are looked up, while MAUI's x:Static also resolves static
				// fields, constants and enum members.
				var property = type2.GetProperty(memberName, flags) ?? throw new XamlParseException($"x:Static: no static member {member}");
				return property.GetValue(null);
			default:
				// Other extensions throw here, while MAUI also supports DynamicResource, x:Type,
				// x:Null and more.
				throw new XamlParseException($"Unknown markup extension {extension}");
		}
	}

	static Binding MakeBinding(Dictionary<string, string> args)
	{
		// The whole argument text becomes the path, while MAUI parses named arguments such as Mode
		// or Converter.
		return new Binding(args.GetValueOrDefault(""));
	}

	static bool IsExtension(string text, out string name, out Dictionary<string, string> args)
	{
		name = null;
		args = new Dictionary<string, string>();
		if (text == null || !text.StartsWith('{') || !text.EndsWith('}'))
			return false;
		var body = text[1..^1].Trim();
		var space = body.IndexOf(' ');
		name = space < 0 ? body : body[..space];
		if (space >= 0)
			args[""] = body[(space + 1)..].Trim();
		return true;
	}

	Type ResolveTypeName(string name, XElement context)
	{
		var colon = name.IndexOf(':');
		var ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(name[..colon]);
		return ResolveType(ns + name[(colon + 1)..]);
	}

	static Type ResolveType(XName name)
	{
		var uri = name.NamespaceName;
		var namespaces = _uris.TryGetValue(uri, out var known) ? known
			: uri.StartsWith("clr-namespace:") ? new[] { uri["clr-namespace:".Length..].Split(';')[0] }
			: throw new XamlParseException($"Unknown xmlns {uri}");
		foreach (var ns in namespaces)
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				if (assembly.GetType(ns + "." + name.LocalName) is Type type)
					return type;
		throw new XamlParseException($"Type {name.LocalName} not found in xmlns {uri}");
	}

	static BindableProperty FindBindableProperty(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType)
			if (t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is BindableProperty property)
				return property;
		return null;
	}

	static MemberRef FindMember(Type type, string name)
	{
		var property = FindBindableProperty(type, name);
		if (property != null)
			return new MemberRef(name, property.ReturnType, property, null);
		// Events are not looked up, so an event handler attribute throws, while MAUI wires it to a
		// method.
		var clr = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
		return clr != null ? new MemberRef(name, clr.PropertyType, null, clr)
			: throw new XamlParseException($"No property, BindableProperty, or event found for \"{name}\" on {type.FullName}");
	}

	static MemberRef Attached(Type owner, string name)
		=> FindBindableProperty(owner, name) is BindableProperty property ? new MemberRef(name, property.ReturnType, property, null)
			: throw new XamlParseException($"No attached property \"{name}\" on {owner.FullName}");

	record MemberRef(string Name, Type Type, BindableProperty Property, PropertyInfo Clr)
	{
		public object Get(object target) => Property != null ? ((BindableObject)target).GetValue(Property) : Clr.GetValue(target);
	}
}

/// <summary>Converts XAML strings and bound values to a property's type.</summary>
static class ValueConverter
{
	public static object Convert(object value, Type type)
	{
		if (value == null || type.IsInstanceOfType(value))
			return value;
		if (value is string text)
		{
			if (type == typeof(TimeSpan))
				return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			if (type.IsPrimitive)
				return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			if (type.GetMethod("Parse", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(string) }) is MethodInfo parse && type.IsAssignableFrom(parse.ReturnType))
				return parse.Invoke(null, new object[] { text });
			if (type.GetField(text, BindingFlags.Public | BindingFlags.Static) is FieldInfo field && field.FieldType == type)
				return field.GetValue(null);
		}
		foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
			if (method.Name == "op_Implicit" && type.IsAssignableFrom(method.ReturnType) && method.GetParameters()[0].ParameterType.IsInstanceOfType(value))
				return method.Invoke(null, new[] { value });
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		throw new XamlParseException($"Cannot convert \"{value}\" into {type}");
	}
}
