namespace BribeRa.Mobile.WebServices.Models
{
    /// <summary>
    /// The outcome of a service call; the base of the models the service returns.
    /// </summary>
    public class WebServiceError
    {
        public bool IsError { get; set; }

        public int Code { get; set; }

        public string Message { get; set; }
    }
}
