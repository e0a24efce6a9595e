namespace SelviVex.Mvvm.Model
{
    /// <summary>
    /// 视图模型标记接口
    /// </summary>
    public interface IViewModel
    {
    }
}
