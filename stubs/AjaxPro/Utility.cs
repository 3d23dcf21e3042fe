// Stand-in for the AjaxPro.2 library (not available from NuGet): RegisterTypeForAjax, which writes the browser proxies into the current page.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace AjaxPro
{
	public static class Utility
	{
		public const string MethodHeader = "X-AjaxPro-Method";

		private const string CoreScript = @"var AjaxPro = window.AjaxPro || {};
AjaxPro.invoke = function (url, method, args, callback, context) {
	var xhr = new XMLHttpRequest(), async = typeof callback == ""function"";
	var res = { value: null, error: null, context: context, request: xhr };
	function done() {
		var r;
		try { r = JSON.parse(xhr.responseText); }
		catch (e) { r = { error: { Message: ""No valid answer (HTTP "" + xhr.status + "") from "" + url, Type: ""AjaxPro.ClientError"" } }; }
		res.value = r.value === undefined ? null : r.value;
		res.error = r.error || null;
		if (async) callback(res);
		return res;
	}
	xhr.open(""POST"", url, async);
	xhr.setRequestHeader(""Content-Type"", ""application/json; charset=utf-8"");
	xhr.setRequestHeader(""" + MethodHeader + @""", method);
	if (async) xhr.onreadystatechange = function () { if (xhr.readyState == 4) done(); };
	try { xhr.send(JSON.stringify(args || {})); }
	catch (e) { xhr.onreadystatechange = null; return done(); }
	return async ? res : done();
};
AjaxPro.proxy = function (url, method, params) {
	return function () {
		var args = {}, n = params.length, i;
		for (i = 0; i < n && i < arguments.length; i++) args[params[i]] = arguments[i];
		return AjaxPro.invoke(url, method, args, arguments[n], arguments[n + 1]);
	};
};
AjaxPro.register = function (name, url, methods) {
	var o = window, p = name.split("".""), i;
	for (i = 0; i < p.length; i++) o = o[p[i]] = o[p[i]] || {};
	for (i = 0; i < methods.length; i++) o[methods[i][0]] = AjaxPro.proxy(url, methods[i][0], methods[i].slice(1));
	return o;
};
";

		public static void RegisterTypeForAjax(Type type)
		{
			HttpContext context = HttpContext.Current;
			Page page = context == null ? null : (context.CurrentHandler as Page ?? context.Handler as Page);
			if (page == null)
				throw new InvalidOperationException("RegisterTypeForAjax needs a page handling the current request.");
			RegisterTypeForAjax(type, page);
		}

		public static void RegisterTypeForAjax(Type type, Page page)
		{
			MethodInfo[] methods = GetAjaxMethods(type);
			if (methods.Length == 0)
				return;
			List<object> list = new List<object>();
			foreach (MethodInfo method in methods)
			{
				List<string> entry = new List<string>();
				entry.Add(method.Name);
				foreach (ParameterInfo parameter in method.GetParameters())
					entry.Add(parameter.Name);
				list.Add(entry);
			}
			string arguments = new JavaScriptSerializer().Serialize(new object[] { type.FullName.Replace('+', '.'), GetHandlerUrl(type), list });
			page.ClientScript.RegisterClientScriptBlock(typeof(Utility), "AjaxPro.core", CoreScript, true);
			page.ClientScript.RegisterClientScriptBlock(typeof(Utility), "AjaxPro:" + type.AssemblyQualifiedName, "AjaxPro.register(" + arguments.Substring(1, arguments.Length - 2) + ");\n", true);
		}

		public static string GetHandlerUrl(Type type)
		{
			string root = HttpRuntime.AppDomainAppVirtualPath;
			if (string.IsNullOrEmpty(root))
				root = "/";
			if (!root.EndsWith("/"))
				root += "/";
			return root + "ajaxpro/" + HttpUtility.UrlPathEncode(type.FullName + "," + type.Assembly.GetName().Name) + ".ashx";
		}

		public static MethodInfo[] GetAjaxMethods(Type type)
		{
			List<MethodInfo> result = new List<MethodInfo>();
			Dictionary<string, bool> names = new Dictionary<string, bool>();
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy))
			{
				if (GetAttribute(method) == null || names.ContainsKey(method.Name))
					continue;
				names[method.Name] = true;
				result.Add(method);
			}
			return result.ToArray();
		}

		internal static AjaxMethodAttribute GetAttribute(MethodInfo method)
		{
			object[] found = method.GetCustomAttributes(typeof(AjaxMethodAttribute), true);
			return found.Length == 0 ? null : (AjaxMethodAttribute)found[0];
		}
	}
}
