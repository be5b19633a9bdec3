/*
 * A named container mapping string keys to objects, with an IsLoading flag; Content starts as an
 * empty dictionary.
 */
using System.Collections.Generic;

namespace Velvetra.Device.Engine.Content
{
	public class Bundle
	{
		public Bundle()
		{
			Content = new Dictionary<string, object>();
		}

		public bool IsLoading { get; set; }
		public Dictionary<string, object> Content { get; set; }
		public string Name { get; set; }
	}
}
