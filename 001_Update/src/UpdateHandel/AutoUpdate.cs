/*
 * Runs the check without a window. Any result other than Success shuts the updater down. Success
 * loads the update details into the view model and only then opens the window on the hint step.
 */
using System;
using Update.ViewModels;
using Update.Model;

namespace Update.UpdateHandel
{
    public class AutoUpdate : AbstractUpdate
    {
        public AutoUpdate(UpdateViewModel updateModel) : base(updateModel)
        {
        }

        public override async void StartCheckUpdate()
        {
            if (await GetUpdateResult() != UpdateStatus.Success)
            {
                ShutDown();
                return;
            }
            _updateModel.ChangeUpdateStep(UpdateStep.ShowUpdateHint);
            ShowUpdateView();
        }
    }
}
