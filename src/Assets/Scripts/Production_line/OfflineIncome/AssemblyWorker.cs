/*
 * Models one production-line worker as a shift, three stats, a base salary, an optional training
 * window, a maintenance flag and a stand id. The stat setters all go through ValidateStat, so
 * every stored stat lies in 0 to 20. GetSalary combines the base salary with all three stats.
 * Trains tells whether a given moment falls inside the training window.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Production_line.OfflineIncome
{
    public class AssemblyWorker
    {
        private const int MaxBaseSalary = 300;
        private const int MinBaseSalary = 100;
        
        public DateTime? trainingStart;
        public DateTime? trainingEnd;

        public bool isMaintenancePerson;

        public int standId;
        
        // Shift
        private WorkerShift _shift;
        
        // Stats
        private int _qualityStat;
        private int _speedStat;
        private int _enduranceStat;

        private int _baseSalary;

        public AssemblyWorker(WorkerShift shift, int qualityStat, int speedStat, int enduranceStat,
            int? baseSalary = null, DateTime? trainingStart = null, DateTime? trainingEnd = null,
            bool isMaintenancePerson = false, int standId = 1)
        {
            Shift = shift;
            
            QualityStat = qualityStat;
            SpeedStat = speedStat;
            EnduranceStat = enduranceStat;

            // A null baseSalary draws a random one. The integer Random.Range excludes its upper
            // bound, so random salaries run from 100 to 299, while an explicit value may be 300.
            _baseSalary = baseSalary ?? GetRandomBaseSalary();

            // With a null baseSalary both lifted comparisons are false, so only an explicit value
            // outside 100 to 300 throws, and then no instance is returned.
            if (baseSalary < MinBaseSalary || baseSalary > MaxBaseSalary)
            {
                throw new ArgumentOutOfRangeException("BaseSalary cannot exceed min: " + MinBaseSalary +  " and max " +
                                                      MaxBaseSalary + " values, BaseSalary received: " + baseSalary);
            }

            this.trainingStart = trainingStart;
            this.trainingEnd = trainingEnd;

            this.isMaintenancePerson = isMaintenancePerson;

            this.standId = standId;
        }

        private static int GetRandomBaseSalary()
        {
            return Random.Range(MinBaseSalary, MaxBaseSalary);
        }

        private int BaseSalary
        {
            get { return _baseSalary; }
            set { _baseSalary = value; }
        }

        public int EnduranceStat
        {
            get { return _enduranceStat; }
            set
            {
                ValidateStat(value);
                _enduranceStat = value;
            }
        }


        public int SpeedStat
        {
            get { return _speedStat; }
            set
            {
                ValidateStat(value);
                _speedStat = value;
            }
        }


        public WorkerShift Shift
        {
            get { return _shift; }
            private set { _shift = value; }
        }

        public int GetSalary()
        {
            // Uses decimal math, and the three stat factors multiply together, so any stat of 0
            // leaves just the base salary. Example: base 200 with all stats at 1 gives 200 + 200 ×
            // 0.056 = 211.2, which is returned as 211.
            var salary = BaseSalary + BaseSalary * QualityStat * 0.2M * SpeedStat * 0.7M * EnduranceStat * 0.4M;

            return (int) Math.Round(salary, MidpointRounding.AwayFromZero);
        }

        public bool Trains(DateTime time)
        {
            if (!trainingStart.HasValue)
            {
                return false;
            }

            // Both bounds are inclusive, and a window with a start but no end never counts as
            // training.
            return trainingStart <= time && trainingEnd.HasValue && time <= trainingEnd.Value;
        }

        /// <summary>
        /// Shared by all three stat setters; 0 and 20 are both allowed.
        /// </summary>
        private static void ValidateStat(int stat)
        {
            if (stat < 0 || stat > 20)
            {
                throw new ArgumentOutOfRangeException("Worker's stat must be in range <0; 20>. Given: " + stat + ".");
            }
        }

        public int QualityStat
        {
            get { return _qualityStat; }
            private set
            {
                ValidateStat(value);
                _qualityStat = value;
            }
        }
    }
}
