/*
 * Has MvvmCross load the DownloadCache plugin's PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.DownloadCache;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class DownloadCachePluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
