namespace UnInstall
{
	public class VirtualDir
	{
		private string name;
		private string physicalPath;
		private string port;
		private string webSitName;
		public VirtualDir(string name)
		{
			// A null name is stored as an empty string.
			Name = ((name != null) ? name : "");
			Port = "80";
			PhysicalPath = "";
		}

		public string Name
		{
			get  { return name;  }
			set  { name = value; }
		}

		public string FullName
		{
			get { return string.Format("{0}:{1}", WebSitName, Name); }
		}

		public string PhysicalPath
		{
			get  { return physicalPath; }
			set  { physicalPath = value; }
		}

		public string Port
		{
			get  { return port; }
			set  { port = value; }
		}

		public string FullUrl
		{
			get
			{
				string text = IISUtil.RetrieveIpAddress();
				return string.Format("http://{0}{1}/{2}", text, (Port == "80") ? "" : string.Format(":{0}", Port), Name);
			}
		}

		public string WebSitName
		{
			get  { return webSitName; }
			set  { webSitName = value; }
		}

		/// <summary>
		/// Virtual, so a derived type can return true; this class never does.
		/// </summary>
		public virtual bool IsNull
		{
			get { return false; }
		}

		public override string ToString()
		{
			return string.Format("网站名称：{0}，虚拟目录名称：{1}，物理路径：{2}，端口号：{3}", WebSitName, Name, PhysicalPath, Port);
		}
	}
}
