/*
 * Declares a yes/no save prompt for one card's view model.
 */
namespace CCCT.ViewModel
{
    public interface IMainWindowViewModel
    {
        bool AskToSave(ConfigCardViewModel configCardViewModel);
    }
}
