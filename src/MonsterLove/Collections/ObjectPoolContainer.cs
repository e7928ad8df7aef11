namespace MonsterLove.Collections
{
	/// <summary>
	/// Class for wrapping item to be pooled
	/// </summary>
	/// <typeparam name="T">any object</typeparam>
	public class ObjectPoolContainer<T> 
	{
		T item = default(T);

		/// <summary>
		/// Reference to local item object
		/// </summary>
		public T Item
		{
			get
			{
				return item;
			}
			set
			{
				item = value;
			}
		}

		/// <summary>
		/// Flag if object is used
		/// </summary>
		public bool Used { get; private set; }

		/// <summary>
		/// Flag object as Used
		/// </summary>
		public void Consume()
		{
			// The container never checks Used itself; the owning pool must set it when handing out
			// Item and clear it on return.
			Used = true;
		}

		/// <summary>
		/// Flag object as Not Used
		/// </summary>
		public void Release()
		{
			Used = false;
		}
	}
}
