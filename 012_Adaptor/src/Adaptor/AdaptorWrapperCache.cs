using System;
using System.Collections.Generic;

namespace Adaptor
{
	/// <summary>
	/// Cache adaptors around Gecko dom objects to improve performance and
	/// make things a little more consistent with other object models.
	/// </summary>
	class AdaptorWrapperCache<TGecko, TWrapper> where TGecko:class
	{
		/// <summary>
		/// Values are weak, so a wrapper no caller still holds can be collected; the key stays and
		/// is refilled on the next Get.
		/// </summary>
		private readonly Dictionary<TGecko, WeakReference> m_cache = new Dictionary<TGecko, WeakReference>();

		/// <summary>
		/// Builds a wrapper for a Gecko object that has none cached, or whose cached wrapper was
		/// collected.
		/// </summary>
		public delegate TWrapper CreateWrapper(FirefoxHtmlEditor editor, TGecko instance);

		private readonly CreateWrapper m_creator;

		public AdaptorWrapperCache(CreateWrapper creator)
		{
			m_creator = creator;
		}


		/// <summary>
		/// Returns the same wrapper for the same Gecko object while the wrapper is alive; a null
		/// instance gives default(TWrapper) and is never cached.
		/// </summary>
		public TWrapper Get(FirefoxHtmlEditor editor, TGecko instance)

		{
			if (instance == null)
				return default(TWrapper);

			WeakReference weak;
			if (m_cache.TryGetValue(instance, out weak))
			{
				// Read into a local so the target cannot be collected between the null check and
				// the cast.
				var target = weak.Target;
				if (target != null)
					return (TWrapper)target;
			}

			// The editor is used only when a wrapper is created; a cache hit returns a wrapper
			// made with whatever editor was passed then.
			TWrapper wrapper = m_creator(editor,instance);
			m_cache[instance] = new WeakReference(wrapper);
			return wrapper;
		}

		/// <summary>
		/// Drops all entries, so later Gets build new wrappers even for objects whose old wrappers
		/// are still alive.
		/// </summary>
		public void Clear()
		{
			m_cache.Clear();
		}
	}
}
