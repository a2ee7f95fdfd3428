/*
 * Pairs a robot's controller connection with its mechanical unit and sends quick stops to such a
 * connection. It also has helpers that run a delegate under a ReaderWriterLockSlim read or write
 * lock and release the lock afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ABB.Robotics.RobotStudio.Stations;
using RobotStudio.Services.RobApi;
using VisualSafeMove2Common.URCAP.RemoteSurveillanceControlService;

namespace VisualSafeMove2Common.GUI
{
    /// <summary>
    /// A robot: its controller's connection and its mechanical unit.
    /// </summary>
    public class RobotInfo
    {
        public RobControllerConnection Connection { get; private set; }
        public MechanicalUnit MechanicalUnit { get; private set; }
        /// <summary>
        /// Read through MechanicalUnit on every access, so it follows changes to the unit's
        /// Mechanism; a null unit throws here.
        /// </summary>
        public Mechanism Mechanism => MechanicalUnit.Mechanism;

        public RobotInfo(RobControllerConnection connection, MechanicalUnit mechanicalUnit)
        {
            Connection = connection;
            MechanicalUnit = mechanicalUnit;
        }
    }

    public class StopController
    {
        /// <summary>
        /// A single shared instance, created with the class; the class has no fields, so callers
        /// share no state through it.
        /// </summary>
        public static StopController Instance { get; } = new StopController();

        /// <summary>
        /// Asks the controller for a quick stop of RAPID execution.
        /// </summary>
        public Task QuickStop(RobControllerConnection connection, DynamicStoppingDistanceType stoppingDistanceType)
        {
            // The caller gets StopExecution's own task and can await the controller's answer; a
            // quick stop is always requested, whatever stopping-distance type is passed.
            return connection.Rapid.StopExecution(RobStopMode.Quick, false);
        }
    }

    public static class ReaderWriterLockSlimExtensions
    {
        public static void PerformActionWithReadLock(this ReaderWriterLockSlim rwLock, Action action)
        {
            // If the lock was created without recursion support, calling this again for the same
            // lock from inside the action throws LockRecursionException.
            rwLock.EnterReadLock();
            // The finally releases the lock even when the action throws, and the exception still
            // reaches the caller.
            try
            {
                action();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }

        public static void PerformActionWithWriteLock(this ReaderWriterLockSlim rwLock, Action action)
        {
            rwLock.EnterWriteLock();
            // Writers get exclusive access; the lock is released in the finally, as in the read
            // variant.
            try
            {
                action();
            }
            finally
            {
                rwLock.ExitWriteLock();
            }
        }

        public static T PerformFunctionWithReadLock<T>(this ReaderWriterLockSlim rwLock, Func<T> function)
        {
            rwLock.EnterReadLock();
            try
            {
                // The value is computed while the lock is held and is returned only after the
                // finally has released the lock.
                return function();
            }
            finally
            {
                rwLock.ExitReadLock();
            }
        }
    }
}

namespace VisualSafeMove2Common.URCAP.RemoteSurveillanceControlService
{
    public enum DynamicStoppingDistanceType
    {
        DynamicStopDistance
    }
}
