// Stand-in for Unity's serialization: scene/prefab wiring, JSON populate, Instantiate's copy, Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static partial class Host
	{
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();

		public static T Add<T>(GameObject go, string json = null, params string[] prefabFields) where T : Component
		{
			return Batch(() => (T)Setup(go.AddComponent<T>(), json == null ? null : JObject.Parse(json), prefabFields, new Type[0]));
		}

		public static GameObject Prefab(string name, Type component, string json = null)
		{
			return Setup(NewPrefab(name).AddComponent(component), json == null ? null : JObject.Parse(json), null, new Type[0]).gameObject;
		}

		internal static GameObject NewPrefab(string name)
		{
			return new GameObject(name) { isPrefab = true, sceneName = null };
		}

		private static IEnumerable<FieldInfo> Fields(Type type)
		{
			return type == null ? new FieldInfo[0] : Fields(type.BaseType).Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
		}

		private static string Key(FieldInfo field)
		{
			return field.Name.StartsWith("<") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
		}

		internal static Component Setup(Component component, JObject json, string[] prefabFields, Type[] path)
		{
			path = path.Concat(new[] { component.GetType() }).ToArray();
			Populate(component, json, component, prefabFields, path);
			foreach (var field in Fields(component.GetType()))
			{
				var type = field.FieldType;
				if (field.GetValue(component) == null && !path.Contains(type) && (type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)))
				{
					field.SetValue(component, Wired(component, Key(field), type, null, prefabFields, path));
				}
			}
			return component;
		}

		private static Object Wired(Component owner, string name, Type type, JObject json, string[] prefabFields, Type[] path)
		{
			var prefab = name.EndsWith("prefab", StringComparison.OrdinalIgnoreCase) || (prefabFields != null && prefabFields.Contains(name));
			var go = prefab ? NewPrefab(name) : new GameObject(name);
			if (!prefab)
			{
				go.transform.SetParent(owner.transform, false);
			}
			if (type == typeof(GameObject) || typeof(Transform).IsAssignableFrom(type))
			{
				return type == typeof(GameObject) ? (Object)go : go.transform;
			}
			return Setup(go.AddComponent(type), json, null, path);
		}

		internal static void Populate(object target, JObject json, Component owner, string[] prefabFields, Type[] path)
		{
			foreach (var property in json == null ? new JProperty[0] : json.Properties())
			{
				var field = Fields(target.GetType()).FirstOrDefault(f => Key(f) == property.Name);
				if (field == null)
				{
					Debug.LogWarning("no serialized field " + property.Name + " in " + target.GetType().Name);
					continue;
				}
				field.SetValue(target, Read(property.Value, field.FieldType, field.GetValue(target), property.Name, owner, prefabFields, path));
			}
		}

		private static object Read(JToken token, Type type, object existing, string name, Component owner, string[] prefabFields, Type[] path)
		{
			var itemType = ItemType(type);
			if (token.Type == JTokenType.Null)
			{
				return null;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return token.Type == JTokenType.String ? Resources.Load((string)token, type) : owner == null ? null : Wired(owner, name, type, (JObject)token, prefabFields, path);
			}
			if (type.IsEnum)
			{
				return token.Type == JTokenType.String ? Enum.Parse(type, (string)token) : Enum.ToObject(type, (int)token);
			}
			if (itemType != null)
			{
				return Collect(type, itemType, token.Select(t => Read(t, itemType, null, name, owner, prefabFields, path)));
			}
			if (type.IsPrimitive || type == typeof(string))
			{
				return token.ToObject(type);
			}
			existing = existing ?? Activator.CreateInstance(type, true);
			Populate(existing, (JObject)token, owner, prefabFields, path);
			return existing;
		}

		internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			return Batch(() =>
			{
				var source = original as GameObject ?? ((Component)(Object)original).gameObject;
				var copy = CloneTree(source, null, map);
				copy.name = source.name + "(Clone)";
				foreach (var pair in map.Where(p => p.Key is Component).ToList())
				{
					foreach (var field in Fields(pair.Key.GetType()))
					{
						field.SetValue(pair.Value, Copy(field.GetValue(pair.Key), map));
					}
				}
				if (parent != null)
				{
					copy.transform.SetParent(parent, false);
				}
				copy.transform.position = position ?? copy.transform.position;
				return (T)map[original];
			});
		}

		private static GameObject CloneTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { active = source.active };
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
			}
			foreach (var component in source.components.Skip(1))
			{
				map[component] = go.AddComponent(component.GetType());
			}
			source.transform.children.ForEach(child => CloneTree(child.gameObject, go, map));
			return go;
		}

		private static object Copy(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			var itemType = value == null ? null : ItemType(value.GetType());
			if (itemType != null)
			{
				return Collect(value.GetType(), itemType, ((IList)value).Cast<object>().Select(item => Copy(item, map)));
			}
			// Instances of plain serializable classes end up shared between the original and the
			// copy, and only lists and arrays are rebuilt, unlike Unity's Instantiate, which gives
			// the copy its own instances.
			return value is Object && map.TryGetValue((Object)value, out mapped) ? mapped : value;
		}

		private static Type ItemType(Type type)
		{
			return type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		}

		private static object Collect(Type type, Type itemType, IEnumerable<object> items)
		{
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
			items.ToList().ForEach(item => list.Add(item));
			if (!type.IsArray)
			{
				return list;
			}
			var array = Array.CreateInstance(itemType, list.Count);
			list.CopyTo(array, 0);
			return array;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		internal static Object Load(string path, Type type)
		{
			var key = type.FullName + ":" + path;
			var file = Path.Combine(Application.dataPath, "Resources", path);
			var name = Path.GetFileName(path);
			var dir = Path.GetDirectoryName(file);
			Object asset;
			if (Host.resources.TryGetValue(key, out asset))
			{
				return asset;
			}
			// Sprites and audio clips come back as new empty assets whether or not anything exists
			// at the path, unlike Unity, which returns null when no asset is found there.
			if (type == typeof(Sprite) || type == typeof(AudioClip))
			{
				asset = (Object)Activator.CreateInstance(type, true);
			}
			else if (type == typeof(TextAsset))
			{
				var found = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
				asset = found == null ? null : new TextAsset { text = File.ReadAllText(found) };
			}
			else if (File.Exists(file + ".json"))
			{
				var json = JObject.Parse(File.ReadAllText(file + ".json"));
				var concrete = type.Assembly.GetTypes().FirstOrDefault(t => t.Name == name && type.IsAssignableFrom(t) && !t.IsAbstract) ?? type;
				if (typeof(Component).IsAssignableFrom(type))
				{
					var component = Host.NewPrefab(name).AddComponent(concrete);
					Host.resources[key] = component;
					return Host.Setup(component, json, null, new Type[0]);
				}
				Host.resources[key] = asset = (Object)Activator.CreateInstance(concrete, true);
				Host.Populate(asset, json, null, null, new Type[0]);
			}
			if (asset != null)
			{
				asset.name = name;
				Host.resources[key] = asset;
			}
			return asset;
		}
	}
}
