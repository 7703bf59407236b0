/*
 * Sends a named request with XML text and a byte payload through a service contract and returns a
 * response with a result name, XML and bytes. Both message classes are data contracts, so only
 * their marked fields are serialized. The client passes each request to its channel with the
 * calling thread's synchronization context cleared for the call and restored afterwards.
 */
namespace RaldaVia.Communication
{
    using System.Runtime.Serialization;

    [DataContractAttribute]
    public class MsgRequest
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XML;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Data;
    }

    [DataContractAttribute]
    public class MsgResponse
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ResultName;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string XML;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Data;
    }

    /// <summary>
    /// Each constructor hands its endpoint configuration name, address or binding straight to
    /// ClientBase, which builds the channel that Operation calls through.
    /// </summary>
    public class MsgServiceClient : System.ServiceModel.ClientBase<IMsgService>, IMsgService
    {
        public MsgServiceClient()
        {
        }

        public MsgServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        public MsgServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public MsgServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public MsgServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public MsgResponse Operation(MsgRequest XmlStream)
        {
            // Forwards over the channel; communication failures reach the caller as exceptions.
            // The call blocks its thread, so the channel must not continue on that thread's
            // context (Mono's HTTP client does, and a form's thread would wait for it until the
            // timeout).
            var context = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                return this.Channel.Operation(XmlStream);
            }
            finally
            {
                // Restored in finally, so the caller gets its context back even when the channel
                // call throws.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }
    }
}
