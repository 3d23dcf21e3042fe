// Stand-in for the AjaxPro.2 library (not available from NuGet): the handler for ajaxpro/<type>,<assembly>.ashx that runs an [AjaxMethod] and answers JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;

namespace AjaxPro
{
	public class AjaxHandlerFactory : IHttpHandlerFactory
	{
		public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
		{
			string name = Path.GetFileNameWithoutExtension(context.Request.FilePath);
			Type type = FindType(name);
			string methodName = context.Request.Headers[Utility.MethodHeader];
			if (type == null)
				return new AjaxHandler(null, null, "Unknown type '" + name + "'.");
			if (string.IsNullOrEmpty(methodName))
				return new AjaxHandler(null, null, "No " + Utility.MethodHeader + " header.");
			foreach (MethodInfo method in Utility.GetAjaxMethods(type))
			{
				if (method.Name != methodName)
					continue;
				switch (Utility.GetAttribute(method).RequireSessionState)
				{
					case HttpSessionStateRequirement.ReadWrite:
						return new AjaxSessionHandler(type, method);
					case HttpSessionStateRequirement.Read:
						return new AjaxReadOnlySessionHandler(type, method);
					default:
						return new AjaxHandler(type, method, null);
				}
			}
			return new AjaxHandler(null, null, "Unknown method '" + methodName + "' of type '" + type.FullName + "'.");
		}

		public void ReleaseHandler(IHttpHandler handler)
		{
		}

		private static Type FindType(string name)
		{
			int comma = name.LastIndexOf(',');
			string typeName = comma < 0 ? name.Trim() : name.Substring(0, comma).Trim();
			string assemblyName = comma < 0 ? null : name.Substring(comma + 1).Trim();
			if (typeName.Length == 0)
				return null;
			Type type = null;
			if (assemblyName != null)
			{
				try
				{
					type = Type.GetType(typeName + ", " + assemblyName, false);
				}
				catch (Exception)
				{
				}
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (type != null)
					break;
				if (assemblyName == null || assembly.GetName().Name == assemblyName)
					type = assembly.GetType(typeName, false);
			}
			return type;
		}
	}

	internal class AjaxHandler : IHttpHandler
	{
		private Type type;
		private MethodInfo method;
		private string error;

		public AjaxHandler(Type type, MethodInfo method, string error)
		{
			this.type = type;
			this.method = method;
			this.error = error;
		}

		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			serializer.MaxJsonLength = int.MaxValue;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			string text;
			try
			{
				if (error != null)
					throw new InvalidOperationException(error);
				object target = method.IsStatic ? null : Activator.CreateInstance(type);
				answer["value"] = method.Invoke(target, ReadArguments(context, serializer));
				text = serializer.Serialize(answer);
			}
			catch (Exception e)
			{
				Exception inner = e.GetBaseException();
				Dictionary<string, object> details = new Dictionary<string, object>();
				details["Message"] = inner.Message;
				details["Type"] = inner.GetType().FullName;
				answer.Clear();
				answer["error"] = details;
				text = serializer.Serialize(answer);
			}
			HttpResponse response = context.Response;
			response.ContentType = "application/json";
			response.Charset = "utf-8";
			response.ContentEncoding = Encoding.UTF8;
			response.Cache.SetCacheability(HttpCacheability.NoCache);
			response.Write(text);
		}

		private object[] ReadArguments(HttpContext context, JavaScriptSerializer serializer)
		{
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();
			Dictionary<string, object> given = body.Trim().Length == 0 ? null : serializer.Deserialize<Dictionary<string, object>>(body);
			ParameterInfo[] parameters = method.GetParameters();
			object[] values = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				Type parameterType = parameters[i].ParameterType;
				object value = null;
				if (given != null && !given.TryGetValue(parameters[i].Name, out value))
				{
					foreach (KeyValuePair<string, object> pair in given)
						if (string.Equals(pair.Key, parameters[i].Name, StringComparison.OrdinalIgnoreCase))
							value = pair.Value;
				}
				if (value != null)
					values[i] = serializer.ConvertToType(value, parameterType);
				else if (parameterType.IsValueType)
					values[i] = Activator.CreateInstance(parameterType);
			}
			return values;
		}
	}

	internal sealed class AjaxSessionHandler : AjaxHandler, IRequiresSessionState
	{
		public AjaxSessionHandler(Type type, MethodInfo method)
			: base(type, method, null)
		{
		}
	}

	internal sealed class AjaxReadOnlySessionHandler : AjaxHandler, IReadOnlySessionState
	{
		public AjaxReadOnlySessionHandler(Type type, MethodInfo method)
			: base(type, method, null)
		{
		}
	}
}
