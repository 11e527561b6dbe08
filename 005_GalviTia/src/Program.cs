using System;
using System.Windows.Forms;

namespace GalviTia
{
	public class Program
	{
		/// <summary>
		/// 程序入口，启动隐藏窗体
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new AppView());
		}
	}
}
