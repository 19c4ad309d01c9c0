/*
 * Maps each FacadeType to a newly built facade control; every call returns a new instance.
 * ClothingModel returns a ModelFacade. Any value without a case returns null, so callers must
 * check the result before attaching it.
 */
using Home.Object.Controls.Facade;


namespace Home.Object.Controls.FacadeTable
{
    public class FacadeFactory
    {
        public static IObjectFacade GetObjectFacade( FacadeType facadeType )
        {
            switch( facadeType )
            {
            case FacadeType.Header:
                return new HeaderFacade();
            case FacadeType.Summary:
                return new SummaryFacade();
            case FacadeType.Clothing:
                return new ClothingFacade();
            case FacadeType.ClothingModel:
                return new ModelFacade();
            case FacadeType.Materials:
                return new MaterialsFacade();
            case FacadeType.Localisation:
                return new LocalisationFacade();
            case FacadeType.Furniture:
                return new FurnitureFacade();
            // Any FacadeType without a case above ends up here.
            default:
                return null;
            }
        }
    }
}
