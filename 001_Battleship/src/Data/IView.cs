/*
 * Views that report whether they are ready and refresh themselves, instantly or not.
 */
namespace Battleship.Data
{
    public interface IView
    {
        bool IsReady();
        void Refresh(bool instant);
    }
}
