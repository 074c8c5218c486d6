/*
 * Has MvvmCross load the Messenger plugin's PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class MessengerPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
