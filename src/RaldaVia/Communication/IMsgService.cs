/*
 * A WCF contract with one operation: a request message in, a response message out.
 */
namespace RaldaVia.Communication
{
    using System.ServiceModel;

    /// <summary>
    /// Контракт службы сообщений.
    /// </summary>
    [ServiceContract]
    public interface IMsgService
    {
        [OperationContract]
        MsgResponse Operation(MsgRequest XmlStream);
    }
}
