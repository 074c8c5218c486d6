/*
 * Has MvvmCross load the File plugin's PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.File;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class FilePluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
