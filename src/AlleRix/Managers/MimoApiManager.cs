/*
 * Groups the three /mimo endpoints: fetching move-out page data, saving EFT details and submitting
 * a move-out request. Each is an authorized post with an empty user name. Each method catches any
 * exception and returns a blank result object.
 */
using Tally.Engage.Models;
using Tally.Engage.Models.Customer;
using Tally.Engage.Models.Mimo;

namespace AlleRix.Managers
{
    public class MimoApiManager
    {
        protected BaseApiManager _restClient;
        private readonly string _apiBasePath = "/mimo";

        public MimoApiManager()
        {
            _restClient = new BaseApiManager();
        }

        /// <summary>
        /// Named for residential status, but it calls /move-out-page-data and returns the whole
        /// MoveOutPageData model.
        /// </summary>
        public async Task<MoveOutPageData> GetResidentialStatus(BaseModel baseModel)
        {
            try
            {
                return await _restClient.AuthorizedPost<MoveOutPageData>(_apiBasePath + "/move-out-page-data", baseModel, "");
            }
            catch (Exception ex)
            {
                return new MoveOutPageData();
            }
        }

        public async Task<ValidationResponse> UpdateEFTDetails(EFTDetails eftDetails)
        {
            try
            {
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/eft-details", eftDetails, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }

        public async Task<ValidationResponse> ProcessMoveOutRequest(MoveOutRequest moveOutRequest)
        {
            try
            {
                // The move-out request and the EFT update both report through ValidationResponse.
                // A caught exception also produces a default ValidationResponse, so a default
                // value can mean the call threw.
                return await _restClient.AuthorizedPost<ValidationResponse>(_apiBasePath + "/move-out", moveOutRequest, "");
            }
            catch (Exception ex)
            {
                return new ValidationResponse();
            }
        }
    }
}
