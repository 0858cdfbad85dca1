using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.Aura.Engine.PostProcessor.Blocks;
using Cyrinia.Aura.Models.Entities.PrintData;
using Cyrinia.Aura.Models.Entities.Total;
using Cyrinia.Aura.Models.Enums;

namespace Cyrinia.Aura.Engine.PostProcessor.Time
{
    /// <summary>
    /// Механизм планирования расчета времени расходования филамента по блокам
    /// https://github.com/MarlinFirmware/Marlin/blob/bugfix-2.1.x/Marlin/src/module/planner.cpp
    /// </summary>
    public class TimePlanner
    {
        private List<PPBlock> _blocks;
        private readonly int _blocksBufferSizeValue;
        /// <summary>
        /// Минимальная скорость планировщика, с которой начинается и заканчивается движение
        /// </summary>
        private const double _initialEntrySpeed = 0.05;
        private const int AxisCount = 5;
        private double _nominalMmPerSec;
        private BufferQueue<PlannerBlock> _headBlockBuffer;
        private double[] blocksTimes;
        private int _currentBlockIndex;
        private readonly double[] _arrayAccelerationValues;
        private readonly double[] _arrayJerkValues;
        private readonly KinematicsType _kinematicsType;
        private readonly double _retractAccelerationValue;
        private double _prevNominalSpeed;
        private double _prevSafeSpeed;
        private double[] _prevSpeed;
        private double[] _axisDeltas;
        private TimeConsumption totalTimeConsumptionPerEntityType;
        private EntityType _currentEntityType;

        /// <summary>
        /// Размер кольцевого буфера планировщика блоков. должна быть степенью 2
        /// </summary>
        protected virtual int _blocksBufferSize => _blocksBufferSizeValue;
        public int BlockBufferSize => _blocksBufferSize;
        protected virtual double[] _arrayAcceleration => _arrayAccelerationValues;
        protected virtual double[] _arrayJerk => _arrayJerkValues;
        protected virtual double _retractAcceleration => _retractAccelerationValue;

        protected TimePlanner() { }

        public TimePlanner(PrinterTotal printer)
        {
            _retractAccelerationValue = printer.DefaultAccelerationRetract;
            _arrayAccelerationValues = new double[AxisCount];
            _arrayJerkValues = new double[AxisCount];
            _arrayJerk[(int)MarlinAxis.X] = printer.DefaultJerkX;
            _arrayJerk[(int)MarlinAxis.Y] = printer.DefaultJerkY;
            _arrayJerk[(int)MarlinAxis.Z] = printer.DefaultJerkZ;
            _arrayJerk[(int)MarlinAxis.E] = printer.DefaultJerkE;
            _arrayJerk[(int)MarlinAxis.T] = printer.DefaultJerkE;
            _arrayAcceleration[(int)MarlinAxis.X] = printer.DefaultAccelerationX;
            _arrayAcceleration[(int)MarlinAxis.Y] = printer.DefaultAccelerationY;
            _arrayAcceleration[(int)MarlinAxis.Z] = printer.DefaultAccelerationZ;
            _arrayAcceleration[(int)MarlinAxis.E] = printer.DefaultAccelerationE;
            _arrayAcceleration[(int)MarlinAxis.T] = printer.DefaultAccelerationE;
            _blocksBufferSizeValue = printer.BlocksBufferSize;
            _kinematicsType = printer.KinematicsType;
        }

        public TimePlanner(double retractAccel, KinematicsType extruderMotion, double[] axisAccel, double[] axisJerk, int blocksBufSize)
        {
            _retractAccelerationValue = retractAccel;
            _blocksBufferSizeValue = blocksBufSize;
            _arrayAccelerationValues = axisAccel;
            _kinematicsType = extruderMotion;
            _arrayJerkValues = axisJerk;
        }
        /// <summary>
        /// "Получить элемент для начала нагрева
        /// </summary>
        /// <param name="blocks">Список блоков, используемых в нагреве</param>
        /// <param name="heatupTime">Время нагрева</param>
        /// <returns>Индекс элемента |Пропорция нагрева в секундах</returns>
        public (int, double) GetPreheatIndexAndSplitRatio(List<PPBlock> blocks, double heatupTime)
        {
            //Пропорция - секунды, получаемые для вычитания из элемента
            double splitMoveModifier = 0;
            var indexTail = GetPreheatBlockHintTailIndex(blocks, heatupTime);
            var listSubset = blocks.GetRange(indexTail, blocks.Count - indexTail);
            var (totalTime, getMoveSEconds) = FastCalculateBlocksTime(listSubset);
            var index = blocks.Count - listSubset.Count;
            if (totalTime < heatupTime)
            {
                return (index, 1);
            }
            while (getMoveSEconds.Count > 0)
            {
                splitMoveModifier = getMoveSEconds.Dequeue();
                totalTime -= splitMoveModifier;
                if (totalTime < heatupTime || index == blocks.Count - 1)
                    break;
                index++;
            }
            var ratio = (heatupTime - totalTime) / splitMoveModifier;
            return (index, ratio);
        }
        // Primary planner functions -----------------------------------------------------------------
        /// <summary>
        /// Поиск индекса блока, начиная с которого набирается время нагрева (с запасом на длину буфера планировщика)
        /// </summary>
        private int GetPreheatBlockHintTailIndex(List<PPBlock> blocks, double heatupTIme)
        {
            double lastMove = 0;
            var I = blocks.Count - 1;
            for (var previewIndex = I; previewIndex >= 0; previewIndex--)
            {
                I = previewIndex;
                if (blocks[I] is ChangeExtruder)
                {
                    return I;
                }

                lastMove += blocks[I].GetSeconds();
                if (heatupTIme < lastMove)
                {
                    break;
                }
            }

            // Захватываем предыдущие блоки, чтобы буфер планировщика был заполнен
            var stepsBack = 0;
            while (stepsBack < _blocksBufferSize && I - 1 >= 0)
            {
                var previousBlock = blocks[I - 1];
                if (previousBlock is ChangeExtruder ||
                    previousBlock is Parking ||
                    previousBlock is SynchronizeMotions)
                {
                    break;
                }
                I--;
                stepsBack++;
            }
            return I;
        }
        /// <summary>
        /// Предрасчет - генерация временной структуры для правильного перерасчета
        /// </summary>
        private void CalculateBlocksTime(List<PPBlock> blocks)
        {
            totalTimeConsumptionPerEntityType = new TimeConsumption();
            _prevSpeed = new double[AxisCount];
            _headBlockBuffer = new BufferQueue<PlannerBlock>(_blocksBufferSize);
            _axisDeltas = new double[AxisCount];
            _blocks = blocks;
            _nominalMmPerSec = 0;
            _currentEntityType = EntityType.Empty;
            blocksTimes = new double[blocks.Count];
            _currentBlockIndex = -1;
        }

        /// <summary>
        ///  Расчет общего времени и генерация буфера
        /// </summary>
        /// <param name="blocks"></param>
        /// <returns></returns>
        public TimeConsumption Calculate(List<PPBlock> blocks)
        {
            CurrentLayer currentLayerBlock = null;
            CalculateBlocksTime(blocks);
            foreach (var block in _blocks)
            {
                if (block is CurrentEntityType currentEntityBlock)
                {
                    _currentEntityType = currentEntityBlock.EntityType;
                    continue;
                }
                else if (block is IPlannerBlock plannerBlock)
                {
                    CurrentSetPlannerBlock(plannerBlock);
                    BufferPlanBlock(false);
                    continue;
                }
                else if (block is SynchronizeMotions || block is Parking || block is ChangeExtruder)
                {
                    ProcessHeadBlockBuffer(false);
                }
                else if (block is Acceleration accelerationBlock)
                {
                    SetAccelerationValue(accelerationBlock.Value);
                }
                else if (block is Jerk jerkBlock)
                {
                    SetJerkValue(jerkBlock.Value);
                }

                var time = block.GetSeconds();
                //Расчет времени работы экструдера для каждого типа выполнения работы
                totalTimeConsumptionPerEntityType.AddTimeConsumption(time, _currentEntityType);
                currentLayerBlock = block as CurrentLayer;
                if (currentLayerBlock != null)
                {
                    currentLayerBlock.AccumulatedTimeBeforeLayerStart = totalTimeConsumptionPerEntityType.TotalAmountTime;
                    currentLayerBlock.TotalTimeLeft = "";
                }
            }
            ProcessHeadBlockBuffer(false);
            return totalTimeConsumptionPerEntityType;
        }
        /// <summary>
        /// Предрасчет - генерация временной структуры, без вычисления перерасчетами
        /// </summary>
        /// <param name="blocks"> список блоков</param>
        /// <returns>Time+ Queue</returns>
        private (double, Queue<double>) FastCalculateBlocksTime(List<PPBlock> blocks)
        {
            CalculateBlocksTime(blocks);

            foreach (var block in _blocks)
            {
                _currentBlockIndex++;
                if (block is IPlannerBlock plannerBlock)
                {
                    CurrentSetPlannerBlock(plannerBlock);
                    BufferPlanBlock(true);
                    continue;
                }
                else if (block is SynchronizeMotions || block is Parking || block is ChangeExtruder)
                {
                    ProcessHeadBlockBuffer(true);
                }
                else if (block is Acceleration accelerationBlock)
                {
                    SetAccelerationValue(accelerationBlock.Value);
                }
                else if (block is Jerk jerkBlock)
                {
                    SetJerkValue(jerkBlock.Value);
                }
                var time = block.GetSeconds();
                totalTimeConsumptionPerEntityType.AddTimeConsumption(time, _currentEntityType);
                blocksTimes[_currentBlockIndex] = time;
            }
            ProcessHeadBlockBuffer(true);
            return (totalTimeConsumptionPerEntityType.TotalAmountTime, new Queue<double>(blocksTimes));
        }



        /// <summary>
        /// Установка стартового блока планировщика
        /// </summary>
        private void CurrentSetPlannerBlock(IPlannerBlock currentBlock)
        {
            (double, double, double) t;
            (double, double) e;
            t = currentBlock.GetMoveDelta();
            e = currentBlock.GetExtrusionDelta();
            _axisDeltas[(int)MarlinAxis.X] = t.Item1;
            _axisDeltas[(int)MarlinAxis.Y] = t.Item2;
            _axisDeltas[(int)MarlinAxis.Z] = t.Item3;
            _axisDeltas[(int)MarlinAxis.E] = e.Item1;
            _axisDeltas[(int)MarlinAxis.T] = e.Item2;
            _nominalMmPerSec = currentBlock.GetSpeed();
        }

        /// <summary>
        /// Выгрузка всех блоков из буфера с учетом их времени и сброс состояния стыков
        /// </summary>
        ///<param name="withTimeCalulcation">Сохранять время каждого выгруженного блока на место его блока в очереди</param>
        private void ProcessHeadBlockBuffer(bool withTimeCalulcation = false)
        {
            while (!_headBlockBuffer.IsEmpty)
            {
                var headBlock = _headBlockBuffer.Dequeue();
                var blockTime = headBlock.BlockTime;
                totalTimeConsumptionPerEntityType.AddTimeConsumption(blockTime, _currentEntityType);
                if (withTimeCalulcation)
                {
                    blocksTimes[headBlock.BlockIndex] = blockTime;
                }
            }
            _prevNominalSpeed = 0;
            _prevSafeSpeed = 0;
            _prevSpeed = new double[AxisCount];
        }

        /// <summary>
        /// Propbuf the head of the planner queue with the next block
        /// </summary>
        ///<param name="withTimeCalulcation">Сохранять время блока, вытесненного из буфера, на место его блока в очереди</param>
        private void BufferPlanBlock(bool withTimeCalulcation = false)
        {
            PlannerBlock plannerBlock = new PlannerBlock { BlockIndex = _currentBlockIndex };
            double[] return_val;
            int i1;

            plannerBlock.Millimeters = Math.Sqrt(Math.Pow(_axisDeltas[0], 2) + Math.Pow(_axisDeltas[1], 2) + Math.Pow(_axisDeltas[2], 2));
            if (plannerBlock.Millimeters < 0.001)
            {
                plannerBlock.Millimeters = Math.Sqrt(Math.Pow(_axisDeltas[3], 2) + Math.Pow(_axisDeltas[4], 2));
            }

            if (plannerBlock.Millimeters < 0.03) return;
            if (_headBlockBuffer.Count > 0)
            {
                // Mark the previous block as being busy. This protects the
                // runtime from destroying the block while it's still being used.
                _headBlockBuffer.Tail.IsBusy = true;
            }
            _headBlockBuffer.Enqueue(plannerBlock);
            if (_headBlockBuffer.IsFull)
            {
                var blockToPreheatCheck = _headBlockBuffer.Dequeue();
                var blockTimetoPreheatCheck = blockToPreheatCheck.BlockTime;
                totalTimeConsumptionPerEntityType.AddTimeConsumption(blockTimetoPreheatCheck, _currentEntityType);
                if (withTimeCalulcation)
                {
                    blocksTimes[blockToPreheatCheck.BlockIndex] = blockTimetoPreheatCheck;
                }
            }

            return_val = PP_XYZE_TO_LOGICAL(_axisDeltas);
            //Implement speed and time
            var speedFactor = _nominalMmPerSec / plannerBlock.Millimeters;
            var steps = new double[AxisCount];
            for (var index = 0; index < steps.Length; index++)
            {
                steps[index] = return_val[index] * speedFactor;
            }
            plannerBlock.NominalSpeed = plannerBlock.Millimeters * speedFactor;
            // Compute the acceleration for this move.
            ComputeMoveParameters(return_val, plannerBlock);
            var safeSpeed = ComputeSafeSpeed(steps, plannerBlock);

            // Compute maximum allowable entry speed at junction by the jerk limits.
            plannerBlock.MaxEntrySpeed = SetMaxEntrySpeed(safeSpeed, steps, plannerBlock);

            var maxAllowableSpeed = GetFinalSpeed(-plannerBlock.Acceleration, _initialEntrySpeed, plannerBlock.Millimeters);
            plannerBlock.EntrySpeed = _initialEntrySpeed;

            if (plannerBlock.NominalSpeed <= maxAllowableSpeed)
            {
                plannerBlock.IsBlockEnoughLegthToNominal = true;
            }
            plannerBlock.NeedRecalculate = true;

            _prevNominalSpeed = plannerBlock.NominalSpeed;
            _prevSafeSpeed = safeSpeed;
            for (i1 = 0; i1 < _prevSpeed.Length; i1++)
            {
                _prevSpeed[i1] = steps[i1];
            }
            Recalculate();
        }
        /// <summary>
        ///Calculate a movement's maximum allowable entry speed at a junction
        /// </summary>
        private double SetMaxEntrySpeed(double safeSpeed, double[] steps, PlannerBlock curBlock)
        {
            double maxEntry;
            var limited = 0;

            if (!_headBlockBuffer.IsEmpty && _prevNominalSpeed > 0.000001)
            {
                maxEntry = Math.Min(curBlock.NominalSpeed, _prevNominalSpeed);
                var speedFactor = 1.0;
                var smallerSpeedFactor = maxEntry / _prevNominalSpeed;

                for (int i = 0; i < AxisCount; i++)
                {
                    var exitSpeed = _prevSpeed[i] * smallerSpeedFactor;
                    var entrySpeed = steps[i];
                    if (limited != 0)
                    {
                        exitSpeed *= speedFactor;
                        entrySpeed *= speedFactor;
                    }

                    // Скачок скорости оси на стыке предыдущего и текущего блоков
                    var jerk = exitSpeed > entrySpeed
                        ? (entrySpeed > 0 || exitSpeed < 0 ? exitSpeed - entrySpeed : Math.Max(exitSpeed, -entrySpeed))
                        : (entrySpeed < 0 || exitSpeed > 0 ? entrySpeed - exitSpeed : Math.Max(-exitSpeed, entrySpeed));

                    var maxJerk = _arrayJerk[i];
                    if (jerk > maxJerk)
                    {
                        speedFactor *= maxJerk / jerk;
                        limited++;
                    }
                }

                if (limited != 0)
                {
                    maxEntry *= speedFactor;
                }

                var previousSafeSpeedCheck = maxEntry * 0.99f;
                if (_prevSafeSpeed > previousSafeSpeedCheck && safeSpeed > previousSafeSpeedCheck)
                {
                    curBlock.IsStartFromHalt = true;
                    maxEntry = safeSpeed;
                }
            }
            else
            {
                curBlock.IsStartFromHalt = true;
                maxEntry = safeSpeed;
            }
            return maxEntry;
        }

        /// <summary>
        /// Скорость, с которой блок может начаться или закончиться без превышения рывка по осям
        /// </summary>
        private double ComputeSafeSpeed(double[] steps, PlannerBlock curBlock)
        {
            var safeSpeed = curBlock.NominalSpeed;
            var limited = 0;
            for (int i = 0; i < AxisCount; i++)
            {
                var axisSpeed = Math.Abs(steps[i]);
                var maxJerk = _arrayJerk[i];
                if (axisSpeed > maxJerk)
                {
                    if (limited != 0)
                    {
                        var maxSpeed = maxJerk * curBlock.NominalSpeed;
                        if (axisSpeed * safeSpeed > maxSpeed)
                        {
                            safeSpeed = maxSpeed / axisSpeed;
                        }
                    }
                    else
                    {
                        limited++;
                        safeSpeed *= maxJerk / axisSpeed;
                    }
                }
            }
            return safeSpeed;
        }

        /// <summary>
        /// Calculate the speed reached given entry speed, acceleration, and distance
        /// </summary>
        private double GetFinalSpeed(double acceleration, double startspeed, double distance)
        {
            var finalSquareSpeedCheck = startspeed * startspeed - 2 * acceleration * distance;
            var finalSpeed = Math.Sqrt(finalSquareSpeedCheck);
            return finalSpeed;
        }
        #region Internal Calculation functions

        /// <summary>Reduce acceleration so the axis move within maximum acceleration limiations</summary>
        private void ComputeMoveParameters(double[] return_val, PlannerBlock block)
        {
            block.Acceleration = Int32.MaxValue;
            if (Math.Abs(return_val[0]) < 0.001 && Math.Abs(return_val[1]) < 0.001 && Math.Abs(return_val[2]) < 0.001)
            {
                // Движение только подачей - используется ускорение ретракта
                block.Acceleration = _retractAcceleration;
                return;
            }
            for (var i = 0; i < AxisCount; i++)
            {
                if (Math.Abs(return_val[i]) > 0)
                {
                    var axisOneAccelerationMaxValue = Math.Abs(_arrayAcceleration[i] * block.Millimeters);
                    if (Math.Abs(block.Acceleration * return_val[i]) > axisOneAccelerationMaxValue)
                    {
                        block.Acceleration = Math.Abs(axisOneAccelerationMaxValue / return_val[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Convert from the planner's internal steps to millimetres
        /// </summary>
        private double[] PP_XYZE_TO_LOGICAL(double[] position)
        {
            double[] planningDelta = new double[AxisCount];
            if (_kinematicsType == KinematicsType.CoreXY)
            {
                /*
                 * https://www.assemblergames.com/l/threads/delta-printers-kinematics-explanation-plus-marlin-example.67709/
                 * In a kinematic sense, Alpha and Beta can move only equal amounts and in the same directions. For example, if the carriages are commanded to move X=1, Y=0, Z=0, then Alpha/Beta axes will move in different directions (recall the X=0,Y=0 configuration above, which maps into Alpha/Beta axes). However, if the carriages commanded to move along X=0, Y=1, Z=0 – the corresponding Alpha/Beta axes will move in the same direction.
                 * This greatly simplifies the kinematic model: Effectors can be transformed into UVS axes using simple equations:
                 * U =X-Y
                 * V =X+Y
                 * In Marlin, we add another variable S = Z (sum of Alpha/Beta movements corresponds to the carriage height).
                 * Also, these equations show some behaviors that will be advantageous later, such as X and Y having to have the same sign (both positive or both negative) for U and V to be non-zero, i.e. for the corresponding Alpha and Beta axes to move.
                 */
                planningDelta[(int)MarlinAxis.X] = position[(int)MarlinAxis.X] + position[(int)MarlinAxis.Y];
                planningDelta[(int)MarlinAxis.Y] = position[(int)MarlinAxis.X] - position[(int)MarlinAxis.Y];
                planningDelta[(int)MarlinAxis.Z] = position[(int)MarlinAxis.Z];
            }
            else if (_kinematicsType == KinematicsType.Cartesian)
            {
                planningDelta[0] = position[0];
                planningDelta[1] = position[1];
                planningDelta[2] = position[2];
            }

            planningDelta[(int)MarlinAxis.E] = position[(int)MarlinAxis.E];
            planningDelta[(int)MarlinAxis.T] = position[(int)MarlinAxis.T];

            return planningDelta;
        }

        /// <summary>
        /// Recalculate the trapezoid speed profiles for all current blocks in a cycle.
        /// This method is the main algorithm to recalculate the maximum speeds and time for all the blocks
        /// The primary methods in plan must be called before this method
        /// </summary>
        private void Recalculate()
        {
            ReversePass();
            ForwardPass();
            RecalculateTrapezoidsForAllBlock();
        }

        /// <summary>
        /// Scanning the plan from last to first entry.
        /// </summary>
        private void ReversePass()
        {
            if (_headBlockBuffer.Count <= 3) { return; }
            int endBlockIndex = _headBlockBuffer.TailIndex + 2 & (_blocksBufferSize - 1);
            var prevIndex = PrevBlockIndex(_headBlockBuffer.HeadIndex);
            var current = _headBlockBuffer.Peek(prevIndex);
            do
            {
                var next = current;
                prevIndex = PrevBlockIndex(prevIndex);
                current = _headBlockBuffer.Peek(prevIndex);
                if (current.IsStartFromHalt)
                {
                    break;
                }
                ReverseCalculationPass(current, next);
            } while (prevIndex != endBlockIndex);
        }

        /// <summary>
        /// The kernel called by recalculate() when scanning the plan from last to first entry.
        /// </summary>
        private void ReverseCalculationPass(PlannerBlock current, PlannerBlock next)
        {
            if (current == null || next == null)
            {
                return;
            }

            var newEntrySpeed = current.MaxEntrySpeed;
            if (Math.Abs(current.EntrySpeed - newEntrySpeed) > 0.001)
            {
                if (current.IsBlockEnoughLegthToNominal || newEntrySpeed <= next.EntrySpeed)
                {
                    current.EntrySpeed = newEntrySpeed;
                }
                else
                {
                    current.EntrySpeed = Math.Min(newEntrySpeed, GetFinalSpeed(-current.Acceleration, next.EntrySpeed, current.Millimeters));
                }
                current.NeedRecalculate = true;
            }
        }

        /// <summary>
        /// Scanning the plan from first to last entry.
        /// </summary>
        private void ForwardPass()
        {
            PlannerBlock[] blockHolder = new PlannerBlock[3];
            for (var currentBlockIndex = _headBlockBuffer.TailIndex; currentBlockIndex != _headBlockBuffer.HeadIndex; currentBlockIndex = NextBlockIndex(currentBlockIndex))
            {
                blockHolder[0] = blockHolder[1];
                blockHolder[1] = blockHolder[2];
                blockHolder[2] = _headBlockBuffer.Peek(currentBlockIndex);
                ForwardCalculationPass(blockHolder[0], blockHolder[1]);
            }
            ForwardCalculationPass(blockHolder[1], blockHolder[2]);
        }

        /// <summary>
        /// The kernel called by recalculate() when scanning the plan from first to last entry.
        /// </summary>
        private void ForwardCalculationPass(PlannerBlock current, PlannerBlock next)
        {
            if (current == null || next == null)
            {
                return;
            }

            if (current.IsBlockEnoughLegthToNominal || !(current.EntrySpeed < next.EntrySpeed))
            {
                return;
            }

            var newEntrySpeed = Math.Min(next.EntrySpeed, GetFinalSpeed(-current.Acceleration, current.EntrySpeed, current.Millimeters));

            if (!(Math.Abs(next.EntrySpeed - newEntrySpeed) > 0.001))
            {
                return;
            }

            next.EntrySpeed = newEntrySpeed;
            next.NeedRecalculate = true;
        }

        /// <summary>
        /// Пересчет трапеций (и времени) для блоков, помеченных на перерасчет
        /// </summary>
        private void RecalculateTrapezoidsForAllBlock()
        {
            var blockBufIndex = _headBlockBuffer.TailIndex;
            PlannerBlock current;
            PlannerBlock next = null;
            for (; blockBufIndex != _headBlockBuffer.HeadIndex; blockBufIndex = NextBlockIndex(blockBufIndex))
            {
                current = next;
                next = _headBlockBuffer.Peek(blockBufIndex);
                if (current != null && (current.NeedRecalculate || next.NeedRecalculate))
                {
                    CalculateTrapezoidForBlock(current, current.EntrySpeed, next.EntrySpeed);
                    current.NeedRecalculate = false;
                }
            }
            if (next != null)
            {
                CalculateTrapezoidForBlock(next, next.EntrySpeed, _initialEntrySpeed);
                next.NeedRecalculate = false;
            }
        }

        /// <summary>
        /// Расчет трапеции скорости блока и времени его выполнения
        /// </summary>
        private void CalculateTrapezoidForBlock(PlannerBlock block, double entrySpeed, double exitSpeed)
        {
            var accelerateDistance = CalculateTrapezoidAccelerateDistance(entrySpeed, block.NominalSpeed, block.Acceleration);
            var decelerateDistance = CalculateTrapezoidAccelerateDistance(block.NominalSpeed, exitSpeed, -block.Acceleration);
            var plateau = block.Millimeters - accelerateDistance - decelerateDistance;

            if (plateau < 0)
            {
                // Номинальная скорость не достигается - треугольный профиль
                accelerateDistance = CalculateTrapezoidAccelerateDistance(entrySpeed, exitSpeed, block.Acceleration, block.Millimeters);
                if (accelerateDistance < 0)
                {
                    accelerateDistance = 0;
                }
                accelerateDistance = Math.Min(accelerateDistance, block.Millimeters);
                plateau = 0;
            }

            if (block.IsBusy)
            {
                return;
            }

            decelerateDistance = block.Millimeters - accelerateDistance - plateau;
            block.BlockTime = 0;
            var cruiseSpeed = Math.Sqrt(Math.Pow(block.EntrySpeed, 2) + 2 * accelerateDistance * block.Acceleration);
            if (accelerateDistance > 0)
            {
                block.BlockTime += (cruiseSpeed - entrySpeed) / block.Acceleration;
            }
            if (plateau > 0)
            {
                block.BlockTime += plateau / cruiseSpeed;
            }
            if (decelerateDistance > 0)
            {
                block.BlockTime += (exitSpeed - cruiseSpeed) / -block.Acceleration;
            }
        }

        /// <summary>Distance needed to change from the initial to the final speed with the given acceleration</summary>
        private double CalculateTrapezoidAccelerateDistance(double initialSpeed, double finalSpeed, double acceleration)
        {
            return Math.Abs(acceleration) < 0.001 ? 0 : (finalSpeed * finalSpeed - initialSpeed * initialSpeed) / (2.0 * acceleration);
        }

        /// <summary>Distance at which acceleration has to switch to deceleration when the nominal speed is not reached</summary>
        private double CalculateTrapezoidAccelerateDistance(double initialSpeed, double finalSpeed, double acceleration, double distance)
        {

            if (Math.Abs(acceleration) < 0.001)
            {
                return 0;
            }

            return (acceleration * 2 * distance - initialSpeed * initialSpeed + finalSpeed * finalSpeed) / (acceleration * 4);
        }

        private int NextBlockIndex(int index) => (index + 1) & (_blocksBufferSize - 1);
        private int PrevBlockIndex(int index) => (index - 1) & (_blocksBufferSize - 1);
        private void SetAccelerationValue(double value)
        {
            _arrayAcceleration[0] = value;
            _arrayAcceleration[1] = value;
        }
        private void SetJerkValue(double value)
        {
            _arrayJerk[0] = value;
            _arrayJerk[1] = value;
        }

        #endregion

        public static class PrivateNames
        {
            public static string _arrayAcceleration => "P?GkfZex!=^.lrV?=.z)x";
            public static string _arrayJerk => "P?GkfZex!=^.lrV?=.zNx";
            public static string _blocksBufferSize => "P?GkfZex!=@y?3xH#lz|DD";
            public static string _retractAcceleration => "P?GkfZex!4v+/b~V]Td^^@xA>T+b";
        }

        private struct MarlinAxis
        {
            public const int X = 0;
            public const int Y = 1;
            public const int Z = 2;
            public const int E = 3;
            public const int T = 4;
        }
    }
}
