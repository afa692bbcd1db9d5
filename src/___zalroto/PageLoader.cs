using System;
using System.Net;
using System.Net.Cache;


using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Components.Markup.Types;
using ___zalroto;
using System.Windows;
using VideoEditor.Model;

namespace ___zalroto {
	public static class PageLoader {
		private static string LoadPage(string url) {
			WebClient client = new WebClient();
			
			client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
			
			try {
				return client.DownloadString(url);
			} catch {
				return String.Empty;
			}
		}
	}
}
