/*
 * Holds one run-to-block position for the code viewer (an id, row and layer index, step counters,
 * a BlockType and a PartCode string) and reports changes through INotifyPropertyChanged. Each
 * setter returns early when the value is unchanged, so assigning the same value again raises no
 * event. Setting CurrentStep first moves the old value into PreviousStep. It then raises both
 * PropertyChanged and the separate CurrentStepPropertyChanged event, so a subscriber to the latter
 * can compare the two steps.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Aura.GuiModels.CodeViewer;

public class CodeViewerCodeRunToBlock : INotifyPropertyChanged
{
    private int _id;
    private int _currentStep;
    private int _previousStep;

    private int _rowIndex;

    private int _layerIndex;

    private int _totalSteps;

    public int RowIndex
    {
        get => _rowIndex;
        set
        {
            if (value == _rowIndex)
            {
                return;
            }

            _rowIndex = value;
            OnPropertyChanged();
        }
    }

    public int Id
    {
        get => _id;
        set
        {
            if (value == _id)
            {
                return;
            }

            _id = value;
            OnPropertyChanged();
        }
    }

    public int TotalSteps
    {
        get => _totalSteps;
        set
        {
            if (value == _totalSteps)
            {
                return;
            }

            _totalSteps = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike the other setters, this one raises no event; the CurrentStep setter writes it before
    /// that setter notifies anyone.
    /// </summary>
    public int PreviousStep
    {
        get => _previousStep;
        set
        {
            if (value == _previousStep)
            {
                return;
            }

            _previousStep = value;
        }
    }

    public int CurrentStep
    {
        get => _currentStep;
        set
        {
            if (value == _currentStep)
            {
                return;
            }
            // The old value is saved first so that PreviousStep already holds it when listeners
            // run; e.g. going from step 3 to 7 leaves CurrentStep at 7 and PreviousStep at 3.
            var tempCurrentStep = _currentStep;
            _currentStep = value;
            PreviousStep = tempCurrentStep;
            OnCurrentStepPropertyChanged();
        }
    }

    public int LayerIndex
    {
        get => _layerIndex;
        set
        {
            if (value == _layerIndex)
            {
                return;
            }

            _layerIndex = value;
            OnPropertyChanged();
        }
    }

    public Type BlockType { get; set; }

    public string PartCode { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;
    public event PropertyChangedEventHandler CurrentStepPropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string caller = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
    }

    /// <summary>
    /// CallerMemberName supplies "CurrentStep" here, so both events carry that property name.
    /// </summary>
    private void OnCurrentStepPropertyChanged([CallerMemberName] string caller = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
        CurrentStepPropertyChanged?.Invoke(this,new PropertyChangedEventArgs(caller)); 
    }
}
