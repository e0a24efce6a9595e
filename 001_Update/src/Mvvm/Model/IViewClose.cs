/*
 * Marks a view model that carries a settable close model for its view.
 */
namespace Update.Mvvm.Model
{
    /// <summary>
    /// 关闭视图接口
    /// </summary>
   public interface IViewClose : IViewModel
    {
        IViewCloseModel CloseModel { get; set; }
    }

}
