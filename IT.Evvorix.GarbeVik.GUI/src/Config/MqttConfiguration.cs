using Acr.UserDialogs;
using Android.Content;
using Firebase.RemoteConfig;
using IT.Evvorix.GarbeVik.Business.Services;
using System.Linq;
using System.Text;

namespace IT.Evvorix.GarbeVik.GUI.Config
{
    /// <summary>
    /// Class that manage server configuration remotly from the cientificservers of firebase (google)
    /// </summary>
    public class MqttConfiguration : IMqttConfiguration
    {

        /// <summary>
        /// Remote Config keys; the defaults XML must hold values under these same names.
        /// </summary>
        private const string _MQTT_USE_SSL = "mqtt_use_ssl";
        private const string _MQTT_PORT = "mqtt_port";
        private const string _MQTT_ADDRESS = "mqtt_address";
        private const string _MQTT_BASE_TOPIC = "mqtt_base_topic";

        /// <summary>
        /// Url de servidor
        /// </summary>
        public string Address => FirebaseRemoteConfig.Instance.GetString(_MQTT_ADDRESS);

        /// <summary>
        /// Topico base de la aplicacion.
        /// </summary>
        public string BaseTopic => FirebaseRemoteConfig.Instance.GetString(_MQTT_BASE_TOPIC);

        /// <summary>
        /// Puerto de servidor.
        /// </summary>
        public int Port => (int)FirebaseRemoteConfig.Instance.GetLong(_MQTT_PORT);

        /// <summary>
        /// Ssi usamos ssl
        /// </summary>
        public bool UseSsl => FirebaseRemoteConfig.Instance.GetBoolean(_MQTT_USE_SSL);

    }
}
