using System;
using System.Windows.Forms;

namespace GalviTia
{
	public class Program
	{
		/// <summary>
		/// 程序入口：窗体不显示，托盘菜单退出时结束消息循环
		/// </summary>
		[STAThread]
		static void Main()
		{
			new AppView();
			Application.Run();
		}
	}
}
