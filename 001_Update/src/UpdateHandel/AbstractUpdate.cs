/*
 * Base for the update handlers. Each subclass drives StartCheckUpdate through the protected
 * helpers, and they all delegate to the UpdateViewModel passed to the constructor. ShowUpdateView
 * raises OpenWindow with that same view model, so the window only appears if a subscriber was
 * attached beforehand.
 */
using System;
using System.Threading.Tasks;
using Update.Common;
using Update.Model;
using Update.Mvvm.Model;
using Update.ViewModels;

namespace Update.UpdateHandel
{
    public abstract class AbstractUpdate
    {
        protected UpdateViewModel _updateModel;

        protected AbstractUpdate(UpdateViewModel updateModel)
        {
            _updateModel = updateModel;
        }

        public event Action<IViewModel> OpenWindow;

        public abstract void StartCheckUpdate();

        protected void ShowUpdateView()
        {
            OpenWindow?.Invoke(_updateModel);
        }

        protected Task<UpdateStatus> GetUpdateResult()
        {
            return _updateModel.GetUpdateResult();
        }

        public DownloadFileInfo GetDownloadFileInfo()
        {
            return _updateModel.GetDownloadFileInfo();
        }

        protected void ShutDown()
        {
            _updateModel.ShutDown();
        }
    }
}
