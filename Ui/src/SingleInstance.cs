namespace Ui
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Keeps one instance of the application per user. The first instance holds a named mutex and
    /// listens on an IPC channel; a later launch sends its command-line arguments over that
    /// channel, and the first instance's SignalExternalCommandLineArgs runs on its UI thread.
    /// </summary>
    public static class SingleInstance<TApplication>
        where TApplication : Application, ISingleInstanceApp
    {
        private const string ChannelNameSuffix = "SingleInstanceChannel";
        private const string RemoteServiceName = "SingleInstanceService";

        private static Mutex _SingleInstanceMutex;
        private static IpcServerChannel _Channel;

        /// <summary>
        /// True for the first instance, which then listens for later launches. False for a later
        /// launch, after its arguments were handed to the first instance.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            string channelName = string.Concat(applicationIdentifier, ".", ChannelNameSuffix);

            bool firstInstance;
            _SingleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            if (firstInstance)
            {
                CreateRemoteService(channelName);
            }
            else
            {
                SignalFirstInstance(channelName, Environment.GetCommandLineArgs().Skip(1).ToList());
            }

            return firstInstance;
        }

        /// <summary>
        /// Stops listening and releases the mutex, so the next launch becomes the first instance.
        /// </summary>
        public static void Cleanup()
        {
            if (_Channel != null)
            {
                ChannelServices.UnregisterChannel(_Channel);
                _Channel = null;
            }

            if (_SingleInstanceMutex != null)
            {
                _SingleInstanceMutex.Close();
                _SingleInstanceMutex = null;
            }
        }

        private static void CreateRemoteService(string channelName)
        {
            IDictionary properties = new Dictionary<string, string>();
            properties["name"] = channelName;
            properties["portName"] = channelName;

            _Channel = new IpcServerChannel(properties, new BinaryServerFormatterSinkProvider());
            ChannelServices.RegisterChannel(_Channel, true);
            RemotingServices.Marshal(new IPCRemoteService(), RemoteServiceName);
        }

        private static void SignalFirstInstance(string channelName, IList<string> args)
        {
            IpcClientChannel secondInstanceChannel = new IpcClientChannel();
            ChannelServices.RegisterChannel(secondInstanceChannel, true);
            try
            {
                string remotingServiceUrl = "ipc://" + channelName + "/" + RemoteServiceName;
                IPCRemoteService firstInstanceRemoteServiceReference = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), remotingServiceUrl);
                if (firstInstanceRemoteServiceReference != null)
                {
                    firstInstanceRemoteServiceReference.InvokeFirstInstance(args);
                }
            }
            catch (RemotingException)
            {
                // The first instance is closing and no longer listens: there is no one to tell.
            }
            finally
            {
                ChannelServices.UnregisterChannel(secondInstanceChannel);
            }
        }

        private static void ActivateFirstInstance(IList<string> args)
        {
            if (Application.Current == null)
            {
                return;
            }

            ((TApplication)Application.Current).SignalExternalCommandLineArgs(args);
        }

        /// <summary>
        /// The object the first instance publishes on its channel.
        /// </summary>
        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IList<string>>(ActivateFirstInstance), args);
                }
            }

            /// <summary>
            /// The service lives as long as the first instance.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
