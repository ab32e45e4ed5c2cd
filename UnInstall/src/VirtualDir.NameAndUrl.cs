/*
 * Builds display names and an HTTP address for a virtual directory from its site name, port and
 * name.
 */
namespace UnInstall
{
	public partial class VirtualDir
	{
		public VirtualDir(string name)
		{
			Name = ((name != null) ? name : "");
			Port = "80";
			PhysicalPath = "";
		}

		public string FullName
		{
			get { return string.Format("{0}:{1}", WebSitName, Name); }
		}

		public string FullUrl
		{
			get
			{
				string ipAddress = IISUtil.RetrieveIpAddress();
				return string.Format("http://{0}{1}/{2}", ipAddress, (Port == "80") ? "" : string.Format(":{0}", Port), Name);
			}
		}

		public override string ToString()
		{
			return string.Format("网站名称：{0}，虚拟目录名称：{1}，物理路径：{2}，端口号：{3}", WebSitName, Name, PhysicalPath, Port);
		}
	}
}
