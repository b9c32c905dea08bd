// Stand-in for the game's billing service's pay check (CustomInfo.json's CheckPay: PlatformHandler.CheckPay posts the
// paid order's receipt there, and PlatformUtils.PayOrder sends it to the SDK as payNoticeUrl), on the head-picture
// service's listener. Billing answers unpaid: every check is refused with the billing code "order not paid"
// (ErrorCode's BILL_ORDER_NOT_PAY_CODE, 102001); no payment is ever confirmed. A plain stand-in, not the service.
using System.Net;
using System.Text;

namespace GameServer
{
    /// <summary>POST /pay (form receipt, orderId, sandbox, serverId): answers {"code":102001}, the order not paid.</summary>
    public static class Billing
    {
        public const string NotPaid = "{\"code\":102001}";

        public static void Refuse(HttpListenerContext context, string orderId, string serverId, string receipt)
        {
            Server.Log(string.Format("[pay] <- check order=\"{0}\" server={1} receipt=\"{2}\"", orderId, serverId, receipt));
            byte[] body = Encoding.UTF8.GetBytes(NotPaid);
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            Server.Log("[pay] -> refused " + NotPaid);
        }
    }
}
