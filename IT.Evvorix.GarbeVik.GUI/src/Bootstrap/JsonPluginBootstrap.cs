/*
 * Has MvvmCross load the Json plugin's PluginLoader at startup.
 */
using MvvmCross.Plugins.Json;
using MvvmCross.Platform.Plugins;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class JsonPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
