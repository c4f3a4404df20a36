// Stands in for Zenject: one shared container, field injection, installers run by a scene's SceneContext
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Field)]
	public class InjectAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class InjectOptionalAttribute : Attribute
	{
	}

	public class ZenjectException : Exception
	{
		public ZenjectException(string message) : base(message)
		{
		}
	}

	public class DiContainer
	{
		private readonly Dictionary<Type, object> bindings = new Dictionary<Type, object>();

		public ConcreteIdBinderGeneric<T> Bind<T>()
		{
			bindings[typeof(T)] = null;
			return new ConcreteIdBinderGeneric<T>(bindings);
		}

		public ConcreteIdBinderGeneric<T> BindInstance<T>(T instance)
		{
			return Bind<T>().FromInstance(instance);
		}

		public void Inject(object injectable)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = injectable.GetType(); type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(flags))
				{
					var optional = field.IsDefined(typeof(InjectOptionalAttribute), false);
					if (optional || field.IsDefined(typeof(InjectAttribute), false))
					{
						var value = Resolve(field.FieldType, " while injecting into '" + injectable.GetType() + "'", optional);
						if (value != null)
						{
							field.SetValue(injectable, value);
						}
					}
				}
			}
		}

		private object Resolve(Type type, string into, bool optional)
		{
			object instance;
			if (!bindings.TryGetValue(type, out instance))
			{
				if (optional)
				{
					return null;
				}

				throw new ZenjectException("Unable to resolve type '" + type + "'" + into);
			}

			if (instance == null)
			{
				// Bound types are built with their parameterless constructor, and only fields are
				// injected, unlike Zenject, which also fills constructor parameters.
				instance = Activator.CreateInstance(type, true);
				bindings[type] = instance;
				Inject(instance);
			}

			return instance;
		}
	}

	public class ConcreteIdBinderGeneric<TContract>
	{
		private readonly Dictionary<Type, object> bindings;

		internal ConcreteIdBinderGeneric(Dictionary<Type, object> bindings)
		{
			this.bindings = bindings;
		}

		public ConcreteIdBinderGeneric<TContract> AsSingle()
		{
			return this;
		}

		public ConcreteIdBinderGeneric<TContract> FromInstance(TContract instance)
		{
			bindings[typeof(TContract)] = instance;
			return this;
		}
	}

	public class MonoInstaller : MonoBehaviour
	{
		protected DiContainer Container { get { return SceneContext.Shared; } }

		public virtual void InstallBindings()
		{
		}
	}

	public class SceneContext : MonoBehaviour
	{
		internal static DiContainer Shared { get; private set; } = new DiContainer();

		internal static void Reset()
		{
			Shared = new DiContainer();
		}

		private void Awake()
		{
			var roots = gameObject.scene.GetRootGameObjects();
			foreach (var root in roots)
			{
				foreach (var installer in root.GetComponentsInChildren<MonoInstaller>(true))
				{
					// Every MonoInstaller anywhere in the scene is run here, unlike Zenject, where
					// a SceneContext runs only the installers listed on it.
					installer.InstallBindings();
				}
			}

			foreach (var root in roots)
			{
				foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
				{
					Shared.Inject(behaviour);
				}
			}
		}
	}
}
