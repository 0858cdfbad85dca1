using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using Point = System.Drawing.Point;

namespace Aura.Managers
{
    /// <summary>
    /// The 3D viewport: the model (entities, layers, blocks), the object manipulator, and the work units it runs in the
    /// background. Eyeshot draws nothing here (its stand-in keeps state only), so no entity is ever under the mouse.
    /// </summary>
    public class AuraViewportLayout : UserControl
    {
        private readonly Design _design = new Design();
        private readonly Queue<WorkUnit> _pendingWork = new Queue<WorkUnit>();
        private BackgroundWorker _worker;

        public EntityList Entities => _design.Entities;

        /// <summary>Entities drawn over the model for a while (e.g. the code viewer's nozzle); not part of the project.</summary>
        public EntityList TempEntities { get; } = new EntityList();

        public LayerKeyedCollection Layers => _design.Layers;

        public BlockKeyedCollection Blocks { get; } = new BlockKeyedCollection();

        public ObjectManipulator ObjectManipulator { get; } = new ObjectManipulator();

        /// <summary>How many times the view was asked to redraw.</summary>
        public int InvalidateCount { get; private set; }

        /// <summary>A work unit ended without error or cancel (raised on the UI thread).</summary>
        public event EventHandler<WorkUnitEventArgs> WorkCompleted;

        /// <summary>A work unit threw or was cancelled (raised on the UI thread).</summary>
        public event EventHandler<WorkUnitEventArgs> WorkFailed;

        /// <summary>Progress of the running work unit: percent and text.</summary>
        public event EventHandler<ProgressChangedEventArgs> WorkProgressChanged;

        public bool IsBusy => _worker != null;

        /// <summary>Runs the work unit in the background, after those already waiting.</summary>
        public void StartWork(WorkUnit workUnit)
        {
            _pendingWork.Enqueue(workUnit);
            if (_worker == null)
            {
                RunNext();
            }
        }

        public void CancelWork()
        {
            _pendingWork.Clear();
            _worker?.CancelAsync();
        }

        private void RunNext()
        {
            if (_pendingWork.Count == 0)
            {
                _worker = null;
                return;
            }

            WorkUnit workUnit = _pendingWork.Dequeue();
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (_, e) => workUnit.DoWork(worker, e);
            worker.ProgressChanged += (_, e) => WorkProgressChanged?.Invoke(this, e);
            worker.RunWorkerCompleted += (_, e) =>
            {
                worker.Dispose();
                if (e.Error != null || e.Cancelled)
                {
                    WorkFailed?.Invoke(this, new WorkUnitEventArgs(workUnit));
                }
                else
                {
                    WorkCompleted?.Invoke(this, new WorkUnitEventArgs(workUnit));
                }

                RunNext();
            };
            _worker = worker;
            worker.RunWorkerAsync();
        }

        /// <summary>Asks for a redraw.</summary>
        public void Invalidate()
        {
            InvalidateCount++;
            InvalidateVisual();
        }

        /// <summary>The mouse position in the viewport, in pixels.</summary>
        public System.Drawing.PointF GetMousePosition(MouseEventArgs e)
        {
            System.Windows.Point position = e.GetPosition(this);
            return new System.Drawing.PointF((float)position.X, (float)position.Y);
        }

        /// <summary>Indices (in <see cref="Entities"/>) of the entities drawn under the point: none, as nothing is drawn.</summary>
        public int[] GetAllEntitiesUnderMouseCursor(Point mousePosition)
        {
            return Array.Empty<int>();
        }
    }
}
