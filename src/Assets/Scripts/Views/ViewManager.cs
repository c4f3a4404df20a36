/*
 * Instantiates a dialog prefab under this object and returns its T component.
 */
using UnityEngine;

namespace RoadTrip2017.Views
{
	public class ViewManager : MonoBehaviour
	{
		public T LoadDialog<T>(GameObject prefab) where T : Component
		{
			return Instantiate(prefab, transform).GetComponent<T>();
		}
	}
}
