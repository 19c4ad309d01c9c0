namespace Home.Object
{
    public partial class OdcData
    {
        public delegate void SmallImageChangedHandler(OdcData odcData);

        /// <summary>Raised after SmallImage is set (033's SummaryFacade redraws its thumbnail).</summary>
        public event SmallImageChangedHandler SmallImageChanged;
    }
}
