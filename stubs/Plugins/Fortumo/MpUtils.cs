// Stand-in for the Fortumo SDK (namespace mp: MpUtils, PaymentRequest, PaymentResponse). Its
// ProductType and MessageStatus enums are the game's own src/mp files, which this assembly can't
// see, so the fields of those types are held as System.Enum. Nothing is paid: a payment's answer,
// broadcast once, is MessageStatus.Failed unless a test has set PaidAnswer.
using System;

namespace mp
{
    public class PaymentRequest
    {
        public string serviceId;
        public string appSecret;
        public string productName;
        public string displayString;
        /// <summary>An mp.ProductType.</summary>
        public Enum productType;
    }

    public class PaymentResponse
    {
        /// <summary>An mp.MessageStatus.</summary>
        public Enum billingStatus;
        public string productName;
        public string priceAmount;
        public string creditName;
        public int creditAmountAsInt;
    }

    public static class MpUtils
    {
        /// <summary>The answer to the next payment; set by a test.</summary>
        public static PaymentResponse PaidAnswer;
        public static string BroadcastPermission;

        private static long lastId;
        private static long broadcastId;
        private static PaymentResponse answer;

        public static void EnablePaymentBroadcast(string permission)
        {
            BroadcastPermission = permission;
        }

        public static void MakePayment(PaymentRequest request)
        {
            if (BroadcastPermission == null)
                return;
            answer = PaidAnswer ?? Unpaid(request);
            PaidAnswer = null;
            broadcastId = ++lastId;
        }

        /// <summary>A Failed answer; MessageStatus is found beside the request's ProductType.</summary>
        private static PaymentResponse Unpaid(PaymentRequest request)
        {
            Type status = request.productType.GetType().Assembly.GetType("mp.MessageStatus");
            return new PaymentResponse { billingStatus = (Enum)Enum.Parse(status, "Failed"), productName = request.productName };
        }

        /// <summary>
        /// The id of a payment whose answer has arrived, once; 0 when there is none.
        /// </summary>
        public static long PullBroadcastMessageId()
        {
            long id = broadcastId;
            broadcastId = 0;
            return id;
        }

        public static void QueryPaymentResponse(long id, Action<PaymentResponse> callback)
        {
            if (id == lastId && answer != null)
                callback(answer);
        }
    }
}
