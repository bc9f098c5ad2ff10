// Stand-in for the Hardware.Info library (not served by NuGet): the members the code base calls, read from /proc on
// Linux. Processor load is measured between two reads of /proc/stat.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Hardware.Info
{
    public class CPU
    {
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Share of the time the processor was busy, 0-100.
        /// </summary>
        public ulong PercentProcessorTime { get; set; }
    }

    public class MemoryStatus
    {
        public ulong TotalPhysical { get; set; }

        public ulong AvailablePhysical { get; set; }
    }

    public interface IHardwareInfo
    {
        MemoryStatus MemoryStatus { get; }
        List<CPU> CpuList { get; }
        void RefreshMemoryStatus();
        void RefreshCPUList(bool includePercentProcessorTime = true, int millisecondsDelayBetweenTwoMeasurements = 500);
    }

    public class HardwareInfo : IHardwareInfo
    {
        public MemoryStatus MemoryStatus { get; private set; } = new MemoryStatus();

        public List<CPU> CpuList { get; private set; } = new List<CPU>();

        public void RefreshMemoryStatus()
        {
            var values = File.ReadAllLines("/proc/meminfo")
                .Select(l => l.Split(':'))
                .Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim(), p => ulong.Parse(p[1].Trim().Split(' ')[0]) * 1024);
            MemoryStatus = new MemoryStatus
            {
                TotalPhysical = values.GetValueOrDefault("MemTotal"),
                AvailablePhysical = values.GetValueOrDefault("MemAvailable", values.GetValueOrDefault("MemFree"))
            };
        }

        public void RefreshCPUList(bool includePercentProcessorTime = true, int millisecondsDelayBetweenTwoMeasurements = 500)
        {
            var name = File.Exists("/proc/cpuinfo")
                ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"))?.Split(':', 2)[1].Trim() ?? string.Empty
                : string.Empty;
            var cpu = new CPU { Name = name };
            if (includePercentProcessorTime)
            {
                var first = ReadTotalCpuTimes();
                Thread.Sleep(millisecondsDelayBetweenTwoMeasurements);
                var second = ReadTotalCpuTimes();
                var total = second.total - first.total;
                var idle = second.idle - first.idle;
                cpu.PercentProcessorTime = total == 0 ? 0 : (ulong)Math.Round(100.0 * (total - idle) / total);
            }
            CpuList = new List<CPU> { cpu };
        }

        private static (ulong total, ulong idle) ReadTotalCpuTimes()
        {
            // First line: "cpu user nice system idle iowait irq softirq steal ..."
            var fields = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(ulong.Parse).ToArray();
            var idle = fields[3] + (fields.Length > 4 ? fields[4] : 0);
            return (fields.Take(8).Aggregate(0UL, (a, b) => a + b), idle);
        }
    }
}
