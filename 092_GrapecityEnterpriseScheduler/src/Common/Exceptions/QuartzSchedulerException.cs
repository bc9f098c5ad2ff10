/*
 * An exception for Quartz scheduler failures that carries only a message.
 */
using System;

namespace Grapecity.Enterprise.Scheduler.Common.Exceptions;

public class QuartzSchedulerException : Exception
{
    public QuartzSchedulerException(string message) : base(message)
    {
    }
}
