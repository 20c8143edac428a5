/*
 * Base skin view model with inert defaults: GetCollection returns null, Save(item) returns the
 * item and HasChanged stays false.
 */
using TallaRio;
using System.Collections.Generic;

namespace CynoRel
{
	public abstract class SkinViewModel : ViewModel, ISkinViewModel
	{
		public SkinViewModel()
		{
		}

		public virtual IEnumerable<T> GetCollection<T>()
		{
			return null;
		}

		public virtual bool HasChanged
		{ get; }
		public virtual void Save()
		{
		}

		public virtual object Save<T>(T item)
		{
			return item;
		}
	}
}
