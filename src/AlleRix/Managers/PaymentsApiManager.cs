/*
 * Sends payment calls to the payments endpoints as authorized POSTs through a BaseApiManager that
 * each instance creates. Each method builds its route from the base path and its arguments, then
 * returns the deserialized reply. Every method catches any exception and returns a new empty
 * model. Callers can therefore tell a failure apart only by the contents of the returned object.
 */
namespace AlleRix.Managers
{
    using Tally.Engage.Models.Payment;
    using Tally.Engage.Models;

    public class PaymentsApiManager
    {
        // Rest services for all calls
        protected BaseApiManager _restClient;

        // path to payment controller
        private readonly string _apiBasePath = "/payments";

        // Constructor
        public PaymentsApiManager()
        {
            _restClient = new BaseApiManager();
        }

        // Gets payment info.
        public async Task<InvoiceResponse> GetPaymentInfo(string mode, PaymentInfo paymentInfo)
        {
            try
            {
                // The mode string goes into the path as given. For example, mode "card" gives
                // /payments/customer/payment-info/card.
                return await _restClient.AuthorizedPost<InvoiceResponse>(_apiBasePath + $"/customer/payment-info/{mode}", paymentInfo, "");
            }
            catch (Exception ex)
            {
                // The exception is discarded, not logged, and an empty InvoiceResponse is returned
                // for any failure.
                return new InvoiceResponse();
            }
        }

        // Perform payment initiate request
        public async Task<Tally.Engage.Models.Payment.Payments> ProcessPaymentRequest(Gateway gate, Source source, PaymentRequest paymentRequest)
        {
            try
            {
                // The gate and source values are put into the path through their string form,
                // giving /payments/customer/{gate}/payment-request/{source}.
                return await _restClient.AuthorizedPost<Tally.Engage.Models.Payment.Payments>($"{_apiBasePath}/customer/{gate}/payment-request/{source}", paymentRequest, "");
            }
            catch (Exception ex)
            {
                return new Tally.Engage.Models.Payment.Payments();
            }
        }

        // Process payment response
        public async Task<Tally.Engage.Models.Payment.Payments> ProcessPaymentResponse(Gateway gate, Source source, PaymentRequest paymentResponse)
        {
            try
            {
                // This uses the same route shape as the request call but with payment-response,
                // and it posts the same PaymentRequest type.
                return await _restClient.AuthorizedPost<Tally.Engage.Models.Payment.Payments>($"{_apiBasePath}/customer/{gate}/payment-response/{source}", paymentResponse, "");
            }
            catch (Exception ex)
            {
                return new Tally.Engage.Models.Payment.Payments();
            }
        }
    }
}
