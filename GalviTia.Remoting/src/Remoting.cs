/*
 * Builds a SOAP client at run time from a service's WSDL and calls its single generic method,
 * caching one proxy per URL, and separately exposes reflection-based calls over .NET Remoting on
 * TCP. Server.Register publishes a singleton RemoteObject that creates a listed type by key and
 * invokes a named method on it. Client.Register must store the server URL before Client.Invoke can
 * reach that object. Server-side failures return null and leave a RemoteException in the call
 * context under "LastError", which the client reads back.
 */
using System;
using System.IO;
using System.CodeDom;
using System.Text;
using System.Net;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Specialized;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace GalviTia.Remoting
{
	public class WebServiceProxy
	{
		/// <summary>
		/// 缓存服务描述
		/// </summary>
		private static Hashtable services = new Hashtable();
		
		/// <summary>
		/// 获取远程映射实例
		/// </summary>
		/// <param name="url">地址</param>
		public static WebServiceProxy ServiceInstance(string url)
		{
			// Keys are lowercased, so URLs differing only in case share one cached proxy.
			if(!services.ContainsKey(url.ToLower()))
			{
				WebServiceProxy service = new WebServiceProxy(url);
				//取不到服务描述时不缓存，下次再取
				if(service._method != null)services[url.ToLower()] = service;
				return service;
			}
			else
				return services[url.ToLower()] as WebServiceProxy;
		}
		
		/// <summary>
		/// CreateInstance looks for the generated class "Service" in this namespace, so the WSDL
		/// must describe a service of that name.
		/// </summary>
		private static string _namespace = "GalviTia.Remoting";
		private Assembly _proxy;
		private object _service;
		private MethodInfo _method;
		
		private WebServiceProxy(string url)
		{
			// Any failure here (download, WSDL parsing, compile errors, missing type) is swallowed
			// and leaves _method null, so the proxy is not cached and Invoke returns an empty
			// array.
			try
			{
				WebClient client = new WebClient();
				// url must be the folder holding ro.asmx, without a trailing slash.
				Stream stream = client.OpenRead(url + "/ro.asmx?WSDL");
				ServiceDescription description = ServiceDescription.Read(stream);
				stream.Close();
				client.Dispose();
				
				ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
				importer.ProtocolName = "Soap";
				importer.Style = ServiceDescriptionImportStyle.Client;
				importer.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties | CodeGenerationOptions.GenerateNewAsync;
				importer.AddServiceDescription(description, "", "");
				
				CodeNamespace nspace = new CodeNamespace(_namespace);
				CodeCompileUnit unit = new CodeCompileUnit();
				unit.Namespaces.Add(nspace);
				importer.Import(nspace, unit);
				
				CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");
				CompilerParameters cplist = new CompilerParameters();
				cplist.GenerateExecutable = false;
				// The generated proxy is compiled in memory and needs these framework assemblies
				// for its SOAP and XML serialization code.
				cplist.GenerateInMemory = true;
				cplist.ReferencedAssemblies.Add("System.dll");
				cplist.ReferencedAssemblies.Add("System.Xml.dll");
				cplist.ReferencedAssemblies.Add("System.Web.Services.dll");
				cplist.ReferencedAssemblies.Add("System.Data.dll");
				
				CompilerResults results = provider.CompileAssemblyFromDom(cplist, unit);
				if (results.Errors.HasErrors)
				{ 
					StringBuilder sb = new StringBuilder();
					foreach (CompilerError ce in results.Errors)
					{
						sb.Append(ce.ToString());
						sb.Append(Environment.NewLine);
					}
					// All compiler errors are joined into one message; the constructor's catch
					// discards it.
					throw new Exception(sb.ToString());
				} 
				
				_proxy = results.CompiledAssembly;
				CreateInstance();
			}
			catch
			{
				
			}
		}
		
		private void CreateInstance()
		{
			try
			{
				// The lookup ignores case and throws when the type is absent instead of returning
				// null.
				Type t = _proxy.GetType(_namespace + ".Service", true, true);
				_service = Activator.CreateInstance(t);
				_method = t.GetMethod("InvokeMethod");
			}
			catch(Exception ex)
			{
				// Reflection wraps constructor errors, so the inner message is kept and its stack
				// trace becomes the inner exception's message.
				Exception inner = ex.InnerException ?? ex;
				throw new Exception(inner.Message,new Exception(inner.StackTrace));
			}
		}
		
		public object Invoke(string key, params object[] args)
		{
			try
			{
				// The whole args array is passed as the second argument, not spread, matching the
				// generated method's key-plus-array parameter list.
				if(_method != null)return _method.Invoke(_service, new object[] {key, args});
				else return new string[0];
			}
			catch
			{
				return new string[0];
			}
		}
	}
	
	/// <summary>
	/// 可远程管理的对象
	/// </summary>
	public class RemoteObject : MarshalByRefObject, IRemoteObject
	{
		/// <summary>
		/// 远程执行方法
		/// </summary>
		/// <param name="typeKey">类型唯一标示</param>
		/// <param name="method">执行方法</param>
		/// <param name="args">方法参数</param>
		/// <returns>执行方法所返回的对象</returns>
		public object Invoke(string typeKey, string method, params object[] args)
		{
			try
			{
				// Only keys given to Server.Register may run; the key must also resolve through
				// Type.GetType, and the type needs a public parameterless constructor.
				if(Array.IndexOf(Server.TypeKeys, typeKey) < 0)throw new RemotingException("不能远程执行的类型: " + typeKey);
				object instance = Activator.CreateInstance(Type.GetType(typeKey));
				if(instance == null)return null;
				else return instance.GetType().InvokeMember(method, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, args);
			}
			catch (Exception ex)
			{
				// The caller gets null instead of an exception; because RemoteException implements
				// ILogicalThreadAffinative, this slot flows back to the client with the reply.
				CallContext.SetData("LastError", new RemoteException(-1, ex.Message,ex.ToString()));
				return null;
			}
		}
	}
	
	public class Server
	{
		/// <summary>
		/// Later calls to Register are ignored, including their port and type keys.
		/// </summary>
		static bool registered = false;
		
		/// <summary>
		/// 可以远程执行的类型唯一标示
		/// </summary>
		internal static string[] TypeKeys = new string[0];
		
		/// <param name="port">本机端口，只接受本机的连接</param>
		/// <param name="typeKeys">可以远程执行的类型唯一标示</param>
		public static void Register(int port, params string[] typeKeys)
		{
			if(!registered)
			{
				TypeKeys = typeKeys;
				// If any channel is already registered, for example the client channel from
				// Client's static constructor, no listening channel is created here.
				if(ChannelServices.RegisteredChannels.Length == 0)
				{
					Hashtable props = new Hashtable();
					props["port"] = port;
					// Binding to loopback accepts connections only from this machine.
					props["bindTo"] = "127.0.0.1";
					ChannelServices.RegisterChannel(new TcpChannel(props, null, null), false);
				}
			
				// The URI "Ro.rem" matches the suffix Client.Register appends; one RemoteObject
				// instance serves every call.
				RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteObject), "Ro.rem", WellKnownObjectMode.Singleton);
				registered = true;
			}
		}
	}
	
	/// <summary>
	/// .net remoting 客户端类
	/// </summary>
	public class Client
	{
		static NameValueCollection objUrls;
		static Client()
		{
			objUrls = new NameValueCollection();
			// Runs once, before Client is first used, so outgoing TCP calls have a channel.
			ChannelServices.RegisterChannel(new TcpClientChannel(), false);
		}
		
		/// <summary>
		/// 注册远程对象服务器
		/// </summary>
		/// <param name="rootUrl">服务器地址</param>
		public static void Register(string rootUrl)
		{
			try
			{
				// GetObject reads this entry as "ro", which works because NameValueCollection keys
				// ignore case by default.
				objUrls.Add("Ro", rootUrl + "/Ro.rem");
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// 执行远程方法
		/// </summary>
		/// <param name="typeKey">类型唯一标示</param>
		/// <param name="method">执行方法</param>
		/// <param name="args">远程方法参数</param>
		/// <returns>远程执行的返回值</returns>
		public static object Invoke(string typeKey, string method, params object[] args)
		{
			// No connection is made until the call below; the proxy is null if Register was never
			// called.
			IRemoteObject ro = GetObject();
			try
			{
				return ro.Invoke(typeKey, method, args);
			}
			catch(Exception ex)
			{
				// A thrown call reports the server's stored message when present, else the
				// original exception.
				RemoteException re = CallContext.GetData("LastError") as RemoteException;
				if(re != null) throw new Exception(re.Message);
				else throw ex;
			}
		}
		
		public static Exception RemoteException
		{
			get
			{
				RemoteException re = CallContext.GetData("LastError") as RemoteException;
				// A new exception is built on each read, with "Error" when no server error was
				// stored; use it after Invoke returns null.
				return new ApplicationException(re == null ? "Error" : re.Message);
			}
		}
		
		public static IRemoteObject GetObject()
		{
			return GetObject(typeof(IRemoteObject), "Ro") as IRemoteObject;
		}
		
		public static object GetObject(Type objType, string name)
		{
			string url = objUrls[name.ToLower()];
			if(string.IsNullOrEmpty(url))return null;
			else return Activator.GetObject(objType ,url);
		}
	}
	
	/// <summary>
	/// 指示错误
	/// </summary>
	[Serializable]
	public class RemoteException : ILogicalThreadAffinative
	{
		/// <summary>
		/// 错误编码
		/// </summary>
		public readonly int Code;
		
		/// <summary>
		/// 错误信息
		/// </summary>
		public readonly string Message;
		
		/// <summary>
		/// 错误跟踪
		/// </summary>
		public readonly string Track;
		
		public RemoteException(int c, string m, string t)
		{
			Code = c;
			Message = m;
			Track = t;
		}
	}
	
	/// <summary>
	/// 定义通用Remote接口
	/// </summary>
	public interface IRemoteObject
	{
		/// <summary>
		/// Shared by server and client so the transparent proxy can be cast to it.
		/// </summary>
		object Invoke(string typeKey, string method, params object[] args);
	}
}
