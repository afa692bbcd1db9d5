/*
 * Downloads a page as text using the cache where possible, and returns an empty string on any
 * failure.
 */
using System;
using System.Net;
using System.Net.Cache;


using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Components.Markup.Types;
using System.Windows;
using VideoEditor.Model;

namespace VideoEditor {
	public static class PageLoader {
		private static string LoadPage(string url) {
			WebClient client = new WebClient();
			
			client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
			
			try {
				return client.DownloadString(url);
			} catch {
				// Callers cannot tell a failed download from an empty page.
				return String.Empty;
			}
		}
	}
}
