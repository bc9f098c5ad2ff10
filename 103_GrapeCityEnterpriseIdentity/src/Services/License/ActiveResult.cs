/*
 * Reports the outcome of a license activation. Each factory sets Result and only the fields that
 * outcome uses, leaving the rest null. A failure carries an error code and message, a success
 * carries nothing else, and an offline-activation outcome carries the generated info.
 */
namespace GrapeCity.Enterprise.Identity.Services.License
{
    public class ActiveResult
    {
        public ActiveResulEnum Result { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string GeneratedInfo { get; set; }

        public static ActiveResult FailedResult(string errorCode, string errorMessage)
        {
            return new ActiveResult
            {
                Result = ActiveResulEnum.Failed,
                ErrorCode = errorCode,
                ErrorMessage = errorMessage
            };
        }

        public static ActiveResult SucceedResult()
        {
            return new ActiveResult
            {
                Result = ActiveResulEnum.Succeed
            };
        }

        public static ActiveResult NeedNeedOfflineActiveResult(string generatedInfo)
        {
            return new ActiveResult
            {
                Result = ActiveResulEnum.NeedOfflineActive,
                GeneratedInfo = generatedInfo
            };
        }

    }
}
