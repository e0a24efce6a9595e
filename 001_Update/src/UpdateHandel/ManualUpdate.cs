/*
 * Opens the window first, then queries for an update and maps the result onto a step. Success
 * shows the hint, NoRefresh gets its own step, and Error or any other status shows Error.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Update.Model;
using Update.ViewModels;

namespace Update.UpdateHandel
{
    public class ManualUpdate : AbstractUpdate
    {
        public ManualUpdate(UpdateViewModel updateModel) : base(updateModel)
        {
        }

        public override async void StartCheckUpdate()
        {
            ShowUpdateView();
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            UpdateStatus updateResult = await GetUpdateResult();
            stopwatch.Stop();
            // Pads the check so it takes at least two seconds. A query that finishes in 500 ms
            // waits another 1500 ms. A 2500 ms query gives a negative remainder, so there is no
            // delay.
            var remainingMilliseconds = 2000.00 - stopwatch.Elapsed.TotalMilliseconds;
            if (remainingMilliseconds > 0)
                await Task.Delay((int)remainingMilliseconds);
            switch (updateResult)
            {
                case UpdateStatus.Success:
                    _updateModel.ChangeUpdateStep(UpdateStep.ShowUpdateHint);

                    break;
                case UpdateStatus.NoRefresh:
                    _updateModel.ChangeUpdateStep(UpdateStep.NoRefresh);
                    break;
                default:
                    _updateModel.ChangeUpdateStep(UpdateStep.Error);
                    break;
            }
        }
    }
}
