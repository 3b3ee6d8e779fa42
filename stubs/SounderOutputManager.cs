// Stand-in for the sounder program's output manager: it lists its output sub-objects, one for each
// node that the parameter server holds under Local/SounderOutputManager/.
using System.Collections;
using Lornevia.CommonAndInterfaces.Interop.Object;
using Lornevia.CommonAndInterfaces.Interop.Parameter2;

namespace Lornevia.DataOutputManagement.SounderOutputMgr
{
	public class SounderOutputManager
	{
		private const string Path = "Local/SounderOutputManager/";
		private readonly IParameterProviderDN server;

		private class ObjectInfo : IObjectInfo
		{
			public string Name { get; set; }
		}

		public SounderOutputManager(IParameterProviderDN server)
		{
			this.server = server;
		}

		/// <summary>Gives an ArrayList of IObjectInfo, one per output node.</summary>
		public void EnumSubObjects(out object subObjects)
		{
			object names;
			int result;
			ArrayList nodes = new ArrayList();
			ArrayList list = new ArrayList();
			server.EnumParameters_r(out names, out result);
			IEnumerator parameter = (IEnumerator)names;
			while (parameter.MoveNext())
			{
				string name = (string)parameter.Current;
				int end = name.StartsWith(Path) ? name.IndexOf('/', Path.Length) : -1;
				if (end < 0)
					continue;
				string node = name.Substring(Path.Length, end - Path.Length);
				if (!nodes.Contains(node))
				{
					nodes.Add(node);
					list.Add(new ObjectInfo { Name = node });
				}
			}
			subObjects = list;
		}
	}
}
