namespace Aura.ViewModels.RotateModelVMs
{
    /// <summary>
    /// One way of rotating the selected models (by angles, by hand, by a face); <see cref="RotateModelVM"/> switches between them.
    /// </summary>
    public interface IRotateVM
    {
        /// <summary>Whether leaving this mode keeps (applies) the rotation made in it.</summary>
        bool NeedToApplyOnUnload { get; }

        void OnLoad();

        void OnUnload();

        /// <summary>Whether, after applying, the models go back to where they stood (else they are put down on their old Z).</summary>
        bool NeedToResetPosition(int countEntities);

        bool ApplyCanExecute();
    }
}
