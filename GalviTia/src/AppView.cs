using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GalviTia.Data;
using GalviTia.Remoting;

namespace GalviTia
{
	public class AppView : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer uptimer;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menu_exit;

		//监听端口
		private int port=0;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppView));
			this.uptimer = new System.Windows.Forms.Timer(this.components);
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menu_exit = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// uptimer
			// 
			this.uptimer.Interval = 180000;
			this.uptimer.Tick += new System.EventHandler(this.uptimer_Tick);
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.notifyIcon.Text = "GalviTia";
			this.notifyIcon.Visible = true;
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menu_exit});
			// 
			// menu_exit
			// 
			this.menu_exit.Index = 0;
			this.menu_exit.Text = "退出";
			this.menu_exit.Click += new System.EventHandler(this.menu_exit_Click);
			// 
			// AppView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(10, 10);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AppView";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);

		}

		public AppView()
		{
            
			InitializeComponent();
			try
			{
				//隐藏窗体
				this.Hide();
				Server.Register(this.Port, "GalviTia.Data.Diplomat,GalviTia.Data");
				AppMessage.Current.Messaging+=new MessageEvent(msg_Messaging);
				DownLang();
				WordLineSender.Instance.Start(0);
				uptimer.Enabled=true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void SoftUpdate()
		{
			GalviTia.Data.SoftUpdate.Soft newsoft=null;
			GalviTia.Data.SoftUpdate su=new GalviTia.Data.SoftUpdate();
            if(su.HasUpdate(out newsoft))
			{
				update fu=new update(newsoft);
				fu.Show();
			}
		}

		private  void msg_Messaging(int msgId,object args)
		{
		}

		public int Port
		{
			get
			{
				if(port ==0)
				{
					try
					{
						string key = "SOFTWARE\\GalviTia";
						Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
						port = (int)rk.GetValue("Port") ;
						rk.Close();
					}
					catch
					{
						port=3344;
					}
				}
				return port;
			}
		}

		/// <summary>
		/// 退出程序
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menu_exit_Click(object sender, System.EventArgs e)
		{
			notifyIcon.Visible=false;
			System.Windows.Forms.Application.Exit();
		}

		private void uptimer_Tick(object sender,EventArgs e)
		{
			SoftUpdate();
			this.uptimer.Enabled=false;
		}

		private void DownLang() 
		{
			//创建WebClient实例
			System.Net.WebClient myWebClient = new System.Net.WebClient();
			//有内容下载成功后Response将产生的事件程序加到myWebClient中
			myWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
			myWebClient.Proxy=System.Net.HttpWebRequest.DefaultWebProxy;
			string path=System.AppDomain.CurrentDomain.BaseDirectory+@"lang";
			try
			{
				if(!System.IO.Directory.Exists(path))
					System.IO.Directory.CreateDirectory(path);

				myWebClient.DownloadFileAsync(new Uri(Settings.UpdateUrl+@"/lang/"+ResourceHelper.OSCultureKey+@".xml"),path+@"\"+ResourceHelper.OSCultureKey+".xml");
			}
			catch
			{
				myWebClient.DownloadFileAsync(new Uri(Settings.UpdateUrl+@"/lang/ot.xml"),path+@"\ot.xml");
			}
		}

		private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			ResourceHelper.ReLoadResource();
		}
	}
}
