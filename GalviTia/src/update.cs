using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using GalviTia.Data;

namespace GalviTia
{
	public class update : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private SoftUpdate.Soft newsoft;
		private System.Windows.Forms.Button btDown;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label lmsg;
		private System.Windows.Forms.Button btLater;
		private System.Windows.Forms.Label lbInfo;
		private System.Windows.Forms.ProgressBar downpro;

		//开启下载
		private bool beginDown=false;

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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btDown = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lmsg = new System.Windows.Forms.Label();
			this.btLater = new System.Windows.Forms.Button();
			this.panel3 = new System.Windows.Forms.Panel();
			this.lbInfo = new System.Windows.Forms.Label();
			this.downpro = new System.Windows.Forms.ProgressBar();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// btDown
			// 
			this.btDown.Location = new System.Drawing.Point(126, 48);
			this.btDown.Name = "btDown";
			this.btDown.Size = new System.Drawing.Size(75, 23);
			this.btDown.TabIndex = 0;
			this.btDown.Text = "下载";
			this.btDown.UseVisualStyleBackColor = true;
			this.btDown.Click += new System.EventHandler(this.btDown_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lmsg);
			this.panel2.Controls.Add(this.btLater);
			this.panel2.Controls.Add(this.btDown);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(296, 90);
			this.panel2.TabIndex = 2;
			// 
			// lmsg
			// 
			this.lmsg.AutoSize = true;
			this.lmsg.Location = new System.Drawing.Point(12, 20);
			this.lmsg.Name = "lmsg";
			this.lmsg.Size = new System.Drawing.Size(149, 12);
			this.lmsg.TabIndex = 1;
			this.lmsg.Text = "有新版本，是不是要更新？";
			// 
			// btLater
			// 
			this.btLater.Location = new System.Drawing.Point(207, 48);
			this.btLater.Name = "btLater";
			this.btLater.Size = new System.Drawing.Size(75, 23);
			this.btLater.TabIndex = 0;
			this.btLater.Text = "以后再说";
			this.btLater.UseVisualStyleBackColor = true;
			this.btLater.Click += new System.EventHandler(this.btLater_Click);
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.lbInfo);
			this.panel3.Controls.Add(this.downpro);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 90);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(296, 90);
			this.panel3.TabIndex = 3;
			this.panel3.Visible = false;
			// 
			// lbInfo
			// 
			this.lbInfo.AutoSize = true;
			this.lbInfo.Location = new System.Drawing.Point(12, 18);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new System.Drawing.Size(89, 12);
			this.lbInfo.TabIndex = 1;
			this.lbInfo.Text = "正在下载 .....";
			// 
			// downpro
			// 
			this.downpro.Location = new System.Drawing.Point(14, 37);
			this.downpro.Name = "downpro";
			this.downpro.Size = new System.Drawing.Size(272, 15);
			this.downpro.TabIndex = 0;
			// 
			// update
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(296, 88);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "update";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "DALVADOR.COM GalviTia Update";
			this.TopMost = true;
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public update(SoftUpdate.Soft soft)
		{
			InitializeComponent();
			this.newsoft=soft;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			this.Left=Screen.PrimaryScreen.WorkingArea.Width-this.Width;
			this.Top=Screen.PrimaryScreen.WorkingArea.Height-this.Height;

			this.lmsg.Text=string.Format(ResourceHelper.GetString("updatemsg"),this.newsoft.Version);
			this.btDown.Text=ResourceHelper.GetString("updatenow");
			this.btLater.Text=ResourceHelper.GetString("updatelater");
		}

		private void btDown_Click(object sender, System.EventArgs e)
		{
			beginDown=true;
			//创建WebClient实例
			System.Net.WebClient myWebClient = new System.Net.WebClient();
		
			//注册事件处理程序
			//当下载进度改变时触发该事件
			myWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
			//有内容下载成功后Response将产生的事件程序加到myWebClient中
			myWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);
			myWebClient.Proxy=System.Net.HttpWebRequest.DefaultWebProxy;
			string path=System.AppDomain.CurrentDomain.BaseDirectory+@"update";
			if(!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
			
			myWebClient.DownloadFileAsync(new Uri(GalviTia.Data.Settings.UpdateUrl+@"/update.ashx?id="+this.newsoft.DownId),UpdateFilePath());

			this.panel3.Visible=true;
			this.panel2.Visible=false;
		}

		private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			try
			{
				beginDown=false;
				try
				{
					System.Diagnostics.Process myProc=new System.Diagnostics.Process();
					myProc.StartInfo.FileName=UpdateFilePath();
					myProc.Start();
				}
				catch
				{}
				
				System.Diagnostics.Process[] procss=System.Diagnostics.Process.GetProcessesByName("iexplore");
				foreach(System.Diagnostics.Process proc in procss)
				{
					proc.Kill();
				}

				System.Diagnostics.Process[] procs=System.Diagnostics.Process.GetProcessesByName("rewd");
				foreach(System.Diagnostics.Process proc in procs)
				{
					proc.Kill();
				}
			}
			catch{}
			this.Close();
		}

		private void wc_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			this.downpro.Value=e.ProgressPercentage;
			this.lbInfo.Text=string.Format(ResourceHelper.GetString("downmsg"),e.BytesReceived/1024,e.TotalBytesToReceive/1024);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			//正在下载，不关闭，隐藏窗体，窗体可再次显示
			if(beginDown)
			{
				e.Cancel=true;
				this.Visible=false;
			}
		}

		private void btLater_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private string UpdateFilePath()
		{
			string path=System.AppDomain.CurrentDomain.BaseDirectory+@"update";
			return System.IO.Path.Combine(path,System.IO.Path.GetFileName(this.newsoft.FileName));
		}
	}
}
