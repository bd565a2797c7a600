// Stand-in for Zenject (dependency injection): [Inject] fields, a container with the bindings the
// game uses, MonoInstaller and SceneContext.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	[AttributeUsage (AttributeTargets.Field)]
	public class InjectAttribute : Attribute
	{
	}

	public class DiContainer
	{
		readonly Dictionary<Type, Func<object>> _providers = new Dictionary<Type, Func<object>> ();

		public Binder<T> Bind<T> () => new Binder<T> (this);

		public void BindInstance<T> (T instance) => Bind<T> ().FromInstance (instance);

		public T Resolve<T> () => (T)Resolve (typeof (T));

		public object Resolve (Type type)
		{
			if (!_providers.TryGetValue (type, out Func<object> provider)) {
				throw new InvalidOperationException ("Unable to resolve type " + type);
			}
			return provider ();
		}

		/// <summary>Fills the [Inject] fields of the object, those of its base classes included.</summary>
		public void Inject (object obj)
		{
			for (Type t = obj.GetType (); t != null; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined (typeof (InjectAttribute))) {
						f.SetValue (obj, Resolve (f.FieldType));
					}
				}
			}
		}

		internal void InjectGameObject (GameObject go)
		{
			foreach (MonoBehaviour mb in Engine.Subtree (go).SelectMany (g => g._components.OfType<MonoBehaviour> ())) {
				Inject (mb);
			}
		}

		/// <summary>
		/// A second binding of the same type replaces the first here; Zenject keeps both, and a
		/// single Resolve of that type then fails.
		/// </summary>
		internal void Register (Type type, Func<object> provider) => _providers [type] = provider;
	}

	public class Binder<T>
	{
		readonly DiContainer _container;
		Func<object> _make;

		internal Binder (DiContainer container)
		{
			_container = container;
			To<T> ();
			container.Register (typeof (T), () => _make ());
		}

		public Binder<T> To<U> () where U : T
		{
			_make = () => {
				object made = Activator.CreateInstance (typeof (U));
				_container.Inject (made);
				return made;
			};
			return this;
		}

		public Binder<T> FromInstance (T instance)
		{
			_make = () => instance;
			return this;
		}

		/// <summary>Each resolve makes a new copy of the prefab, injected before its Awake.</summary>
		public Binder<T> FromComponentInNewPrefab (GameObject prefab)
		{
			_make = () => UnityEngine.Object.Instantiate (prefab, _container.InjectGameObject).GetComponent (typeof (T));
			return this;
		}

		public void AsSingle ()
		{
			Func<object> make = _make;
			var made = new Lazy<object> (make);
			_make = () => made.Value;
		}
	}

	public abstract class MonoInstaller : MonoBehaviour
	{
		protected DiContainer Container { get; private set; }

		internal void Install (DiContainer container)
		{
			Container = container;
			InstallBindings ();
		}

		public abstract void InstallBindings ();
	}

	/// <summary>On Awake runs its installers, then injects every MonoBehaviour in the scene, active or not.</summary>
	public class SceneContext : MonoBehaviour
	{
		public List<MonoInstaller> Installers = new List<MonoInstaller> ();

		private void Awake ()
		{
			var container = new DiContainer ();
			container.BindInstance (container);
			Installers.ForEach (i => i.Install (container));
			foreach (GameObject root in Engine.Roots) {
				container.InjectGameObject (root);
			}
		}
	}
}
