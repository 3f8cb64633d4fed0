/*
 * Sends the user's EFT details from this page, then submits the NOC request for each informational
 * EFT reply. Matching members of the current base model are mapped into EFTDetails, and the form's
 * bank values overwrite the EFT-specific ones. For each Information message in the EFT reply, a
 * NOCRequest is mapped the same way, given the move-out date and email, and submitted. NOC
 * information is shown in a snackbar and may open the survey; other messages become toasts. Any
 * exception is logged and shown as a generic error, and the busy state is cleared at the end.
 */
using AutoMapper;

using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;

using Tally.Engage.Models;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.Customer;
using Tally.Engage.Models.NOC;

namespace AlleRix.Views.RequestNOC
{
    public partial class RequestNOC : ContentPage
    {
        #region Methods

        /// <summary>
        /// Updates the EFT details and submits the NOC request.
        /// </summary>
        /// <returns></returns>
        async Task UpdateContact()
        {
            try
            {
                // AutoMapper copies members with matching names from BaseModel. The assignments
                // below then set the EFT fields the form owns.
                var eftMapper = new MapperConfiguration(cfg => cfg.CreateMap<BaseModel, EFTDetails>()).CreateMapper();
                var eftBaseModel = AppShell.CurrentBaseModel();

                var eftDetails = eftMapper.Map<EFTDetails>(eftBaseModel);

                eftDetails.EFTBeneficiary = entryEFTBeneficiary.Text;
                // The switches are sent as "Y"/"N" strings, not booleans.
                eftDetails.EFTBeneficiaryApproved = switchEFTBeneficiaryApproved.IsToggled ? "Y" : "N";
                eftDetails.EFTIBAN = entryEFTIBAN.Text;
                // The null-conditional leaves the bank code null when no bank is picked. A
                // selected item of another type would throw on the cast and land in the catch.
                eftDetails.EFTBankCode = ((LookupValueDisplay)pickerEFTBankName.SelectedItem)?.Code;
                eftDetails.EFTOptOut = switchEFTOptOut.IsToggled ? "Y" : "N";

                var response = await new MimoApiManager().UpdateEFTDetails(eftDetails);

                // With a null message list, nothing more happens: no NOC request and no notice.
                if (response.ResponseMessages != null)
                {
                    foreach (var item in response.ResponseMessages)
                    {
                        // Non-Information EFT messages only show a warning. Each Information
                        // message sends its own NOC request.
                        if (item.MessageType != ResponseMessageType.Information)
                        {
                            Utils.ShowNotification(item.Message, ToastNotificationType.Warning);

                            continue;
                        }

                        var nocMapper = new MapperConfiguration(cfg =>
                        {
                            cfg.CreateMap<BaseModel, NOCRequest>();
                        }).CreateMapper();

                        var nocBaseModel = AppShell.CurrentBaseModel();

                        var request = nocMapper.Map<NOCRequest>(nocBaseModel);

                        // "s" gives the sortable yyyy-MM-ddTHH:mm:ss form. An unset date leaves
                        // NocDate null.
                        request.NocDate = dpMoveOutDate.Date?.ToString("s");
                        request.EmailAddress = txtEmail.Text;
                        // This call uses the page's _apiManager field, while the EFT and VOC calls
                        // create their own managers.
                        var nocResponse = await _apiManager.ProcessNOCRequest(request);

                        if (nocResponse.ResponseMessages != null)
                        {
                            foreach (var nocMessage in nocResponse.ResponseMessages)
                            {
                                if (nocMessage.MessageType == ResponseMessageType.Information)
                                {
                                    // Any text containing "Sql Exception:" is replaced with the
                                    // generic application error resource.
                                    Utils.ShowSnackBar(nocMessage.Message.Contains("Sql Exception:") ? AppResources.ApplicationError : nocMessage.Message, AppConstants.ToastTimeSpan, ToastNotificationType.Info);

                                    var vocDetails = await new SystemApiManager().GetVOCDetails(AppShell.CurrentUser.PartyId.ToString(), "VOCURL_PAY");

                                    // The survey opens only when the lookup returns an Information
                                    // reply with a non-empty URL; otherwise it is skipped.
                                    if (vocDetails?.ResponseMessage?.MessageType == ResponseMessageType.Information && !string.IsNullOrEmpty(vocDetails.Result?.VOCURL))
                                    {
                                        await ProcessVOC(vocDetails);
                                    }
                                }
                                else
                                {
                                    // Warning maps to a warning toast, and every other
                                    // non-Information type maps to an error toast.
                                    var type = nocMessage.MessageType == ResponseMessageType.Warning ? ToastNotificationType.Warning : ToastNotificationType.Error;

                                    Utils.ShowNotification(nocMessage.Message, type);

                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from mapping or any API call stops all remaining messages from
                // being processed.
                Utils.LogError(ex, GetType().Name);
                Utils.ShowNotification(AppResources.ExceptionDesc, ToastNotificationType.Error);
            }
            finally
            {
                // This runs on success, on early exit and on exception, so the busy indicator is
                // always reset.
                OnIsBusy(false);
            }
        }

        #endregion
    }
}
