/*
 * Writes simulator runs to CSV files: one file per run with a row for each recorded action, and
 * one high-level report with a row per run, followed by mean and median rows when the application
 * quits. Only one instance is kept, and it survives scene loads. Awake creates a timestamped
 * output folder and only then marks the reporter ready. Initialize opens the next run file and
 * writes its header, AddEntry appends rows built by GetRowEntry, and PublishFile closes the run
 * file and, if InitializeDataHeader opened the report, appends that run's snapshot while
 * collecting values for EndReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class ReportBuilder : MonoBehaviour
    {
        #region Variables
        
        /// <summary>
        /// The first instance to run Awake is kept. Any later one removes itself.
        /// </summary>
        private static ReportBuilder _instance;

        /// <summary>
        /// When set, every row built for either file is also sent to Debug.Log.
        /// </summary>
        [SerializeField] private bool _logToUnity;

        /// <summary>
        /// When set, Error, Exception and Assert log messages go into the current run file as
        /// "condition,stackTrace" lines, which do not follow the column layout.
        /// </summary>
        [SerializeField] private bool _errorsInOutput;

        /// <summary>
        /// Awake appends the run folder name straight onto this path with no separator, so
        /// "C:/Reports/" yields "C:/Reports/SimulationRun_..." inside it.
        /// </summary>
        [SerializeField] private string _outputFolder;

        /// <summary>
        /// Starts at 0 and is incremented by Initialize before use, so the first run file is
        /// Run_001.csv.
        /// </summary>
        private int _currRun;

        private StreamWriter _simulationOutput;

        private StreamWriter _compiledDataFile;

        /// <summary>
        /// Set only after the run folder is created. PublishFile and EndReport do nothing while it
        /// is false, but Initialize and AddEntry do not check it.
        /// </summary>
        private bool _isReady;

        /// <summary>
        /// These lists gain one value per ApplyRunToDataFile call, so index i across all of them
        /// describes the same run. EndReport reduces them to means and medians.
        /// </summary>
        private List<int> allSeasons = new List<int>();
        private List<int> allGoals = new List<int>();
        private List<double> allCashes = new List<double>();
        private List<double> allLiquors = new List<double>();
        private List<double> allHashCoins = new List<double>();
        /// <summary>
        /// Entries for each business are created on its first snapshot. The three business
        /// dictionaries always gain keys and values together.
        /// </summary>
        private Dictionary<BusinessData, List<int>> allBusinessCustomers = new Dictionary<BusinessData, List<int>>();//int = level
        private Dictionary<BusinessData, List<int>> allBusinessRenovations = new Dictionary<BusinessData, List<int>>();//int = level
        private Dictionary<BusinessData, List<int>> allBusinessCards = new Dictionary<BusinessData, List<int>>();//int = cards
        private Dictionary<CharacterData, List<int>> allCharacterLevels = new Dictionary<CharacterData, List<int>>();//int = level
        private Dictionary<CharacterData, List<int>> allCharacterCards = new Dictionary<CharacterData, List<int>>();//int = cards
        
        #endregion
        #region Properties

        public static ReportBuilder instance { get { return _instance; } }

        public int currRun { get { return _currRun; } }

        #endregion
        #region MonoBehaviour Callbacks

        public void Awake()
        {
            // Destroy(this) removes only this component, not its GameObject.
            if (_instance != null)
            {
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(this);

            _instance = this;

            // Subscribed before the folder checks, but HandleLogMessageReceived writes nothing
            // until a run file is open.
            Application.logMessageReceived += HandleLogMessageReceived;

            // On a missing or empty folder the instance still becomes the singleton, but _isReady
            // stays false.
            if (string.IsNullOrEmpty(_outputFolder) || !Directory.Exists(_outputFolder))
            {
                Debug.LogError("ReportManager: filename is invalid. Can't initialize file report");
                return;
            }

            // A timestamp down to seconds gives each start its own folder. The check below refuses
            // to reuse one that already exists.
            _outputFolder = _outputFolder + "SimulationRun_" + DateTime.Now.ToString("yyyy-MM-dd hh-mm-ss");

            if (Directory.Exists(_outputFolder))
            {
                Debug.LogError("Folder already exists for current Simulator run");
                return;
            }

            Directory.CreateDirectory(_outputFolder);

            _isReady = true;
        }

        #endregion
        #region Methods

        public void Initialize()
        {
            // The counter is incremented before naming and padded by "000", so run 7 writes
            // Run_007.csv. The previous run's writer is expected to have been closed by
            // PublishFile.
            _currRun++;
            _simulationOutput = new StreamWriter(_outputFolder + "/Run_" + _currRun.ToString("000") + ".csv");
            AddSimHeader();
        }

        public void InitializeDataHeader()
        {
            // Opened once for all runs and closed only in EndReport.
            _compiledDataFile = new StreamWriter(_outputFolder + "/" + "HighLevelReport.csv");

            // Seven fixed columns, matching the seven values ApplyRunToDataFile writes before the
            // per-business columns.
            _compiledDataFile.Write("Run#,Season,Goal ID,Cash,Liquor,Hash Coins,Cash Crate Price");
            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                string displayName = businessData.displayName;
                // Three columns per business and two per character, in DataManager order. Row
                // builders must iterate the same lists in the same order to keep columns aligned.
                _compiledDataFile.Write(",{0},{1},{2}", displayName + " Customers", displayName + " Reno Lvl", displayName + " Cards");
            }

            foreach (var characterData in DataManager.instance.allCharacterDatas)
            {
                string displayName = characterData.displayName;
                _compiledDataFile.Write(",{0},{1}", displayName + " Level", displayName + " Cards");
            }

            _compiledDataFile.WriteLine(string.Empty);
        }

        public void AddEntry(string action)
        {
            // Initialize must have opened a run file first.
            _simulationOutput.WriteLine(GetRowEntry(action));
        }

        public void PublishFile()
        {
            if (!_isReady)
                return;

            if (_simulationOutput != null)
            {
                _simulationOutput.Flush();
                _simulationOutput.Close();
            }

            // Snapshots are appended only after InitializeDataHeader has opened the report.
            if (_compiledDataFile != null)
                ApplyRunToDataFile();
        }

        public void ApplyRunToDataFile()
        {
            // Builds one report row from UserData.current at call time and records each value in
            // the collection lists. For example, run 3 in season index 1 at goal 4 starts
            // "Run3,2,5".
            StringBuilder line = new StringBuilder(string.Empty);

            line.Append("Run");
            line.Append(_currRun);
            line.Append(",");
            line.Append(UserData.current.seasonIndex + 1);
            allSeasons.Add(UserData.current.seasonIndex + 1);

            line.Append(",");
            line.Append(UserData.current.goal + 1);
            allGoals.Add(UserData.current.goal + 1);

            line.Append(",");
            // "E3" gives scientific notation with three decimals, so 1234567 becomes "1.235E+006".
            line.Append((UserData.current.cash).ToString("E3"));
            allCashes.Add(UserData.current.cash);

            line.Append(",");
            // Liquor and hash coins are rounded to whole numbers for the row, while the lists keep
            // the unrounded values.
            line.Append((UserData.current.liquors).ToString("0."));
            allLiquors.Add(UserData.current.liquors);

            line.Append(",");
            line.Append((UserData.current.hashCoins).ToString("0."));
            allHashCoins.Add(UserData.current.hashCoins);

            line.Append(",");
            // The Cash Crate Price column is always written as a literal question mark.
            line.Append("?");

            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                // Only the customers dictionary is checked, which is enough because all three
                // dictionaries are filled together here.
                if (!allBusinessCustomers.ContainsKey(businessData))
                {
                    allBusinessCards.Add(businessData, new List<int>());
                    allBusinessCustomers.Add(businessData, new List<int>());
                    allBusinessRenovations.Add(businessData, new List<int>());
                }

                Business related = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessData, null);
                // A business that is built and active in the current season reports its level,
                // upgrade level and owned cards. A purchased one that is not reports 0 customers
                // plus its upgrade level and cards. Otherwise all three columns are 0. Each branch
                // adds exactly three columns and one value to each list.
                if (SeasonService.instance.currentSeasonData != null && SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == businessData) && related.isBuilt)
                {
                    line.Append(",");
                    line.Append(related.level);

                    allBusinessCustomers[businessData].Add(related.level);

                    line.Append(",");
                    line.Append(related.GetUpgradeLevel());

                    allBusinessRenovations[businessData].Add(related.GetUpgradeLevel());

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());

                    allBusinessCards[businessData].Add(related.GetNumberOfOwnedCards());
                }
                else if (related.purchased)
                {
                    line.Append(",0,");

                    allBusinessCustomers[businessData].Add(0);

                    line.Append(related.GetUpgradeLevel());

                    allBusinessRenovations[businessData].Add(related.GetUpgradeLevel());

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());

                    allBusinessCards[businessData].Add(related.GetNumberOfOwnedCards());
                }
                else
                {
                    line.Append(",0,0,0");

                    allBusinessCards[businessData].Add(0);
                    allBusinessCustomers[businessData].Add(0);
                    allBusinessRenovations[businessData].Add(0);
                }
            }

            foreach (var characterData in DataManager.instance.allCharacterDatas)
            {
                if (!allCharacterCards.ContainsKey(characterData))
                {
                    allCharacterCards.Add(characterData, new List<int>());
                    allCharacterLevels.Add(characterData, new List<int>());
                }

                Character related = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData, null);
                // A character with no matching upgradeable reports level 0 and 0 cards.
                if (related != null)
                {
                    line.Append(",");
                    line.Append(related.level);

                    allCharacterLevels[characterData].Add(related.level);

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());

                    allCharacterCards[characterData].Add(related.GetNumberOfOwnedCards());
                }
                else
                {
                    line.Append(",0,0");

                    allCharacterLevels[characterData].Add(0);
                    allCharacterCards[characterData].Add(0);
                }
            }

            string entry = line.ToString();

            if (_logToUnity)
                Debug.Log(entry);

            _compiledDataFile.WriteLine(entry);
        }

        public void AddSimHeader()
        {
            // Nine fixed columns, matching the values GetRowEntry writes before the per-business
            // columns.
            _simulationOutput.Write("Game Time,Season,Goal ID,Goal String,Action,Cash,Liquor,Hash Coins,Cash Crate Price");

            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                string displayName = businessData.displayName;
                _simulationOutput.Write(",{0},{1},{2}", displayName + " Customers", displayName + " Reno Lvl", displayName + " Cards");
            }

            foreach (var characterData in DataManager.instance.allCharacterDatas)
            {
                string displayName = characterData.displayName;
                _simulationOutput.Write(",{0},{1}", displayName + " Level", displayName + " Cards");
            }

            _simulationOutput.WriteLine(string.Empty);
        }

        /// <summary>
        /// Uses the same business and character cases as ApplyRunToDataFile but does not record
        /// values for statistics. The action text is inserted as-is, so it must not contain commas
        /// or the columns after it shift.
        /// </summary>
        private string GetRowEntry(string action)
        {
            StringBuilder line = new StringBuilder(string.Empty);

            // Game time comes from TimerService's simulation clock, not real time.
            line.Append(FormattingUtilities.GetFormattedDigitalTime(TimerService.instance.simulationTime));

            line.Append(",");
            line.Append(UserData.current.seasonIndex + 1);

            line.Append(",");
            line.Append(UserData.current.goal + 1);

            line.Append(",");
            // When no claimable goal exists, the literal text "null" is written.
            line.Append(GoalService.instance.GetClaimableGoalTargetData() != null ? GoalService.instance.GetClaimableGoalTargetData().name : "null");

            line.Append(",");
            line.Append(action);

            line.Append(",");
            line.Append((UserData.current.cash).ToString("E3"));

            line.Append(",");
            line.Append((UserData.current.liquors).ToString("0"));

            line.Append(",");
            line.Append((UserData.current.hashCoins).ToString("0"));

            line.Append(",");
            line.Append("?");

            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                Business related = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessData, null);
                // For the same state, each of these branches writes the same three values as its
                // counterpart in ApplyRunToDataFile.
                if(SeasonService.instance.currentSeasonData != null && SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == businessData) && related.isBuilt)
                {
                    line.Append(",");
                    line.Append(related.level);

                    line.Append(",");
                    line.Append(related.GetUpgradeLevel());

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());
                }
                else if (related.purchased)
                {
                    line.Append(",0,");

                    line.Append(related.GetUpgradeLevel());

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());
                }
                else
                {
                    line.Append(",0,0,0");
                }
            }

            foreach (var characterData in DataManager.instance.allCharacterDatas)
            {
                Character related = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData, null);
                if (related != null)
                {
                    line.Append(",");
                    line.Append(related.level);

                    line.Append(",");
                    line.Append(related.GetNumberOfOwnedCards());
                }
                else
                {
                    line.Append(",0,0");
                }
            }
            string entry = line.ToString();

            if (_logToUnity)
                Debug.Log(entry);

            return entry;
        }

        private void OnApplicationQuit()
        {
            // Publishing first closes the run file and appends the final run's snapshot, so that
            // run is included in the statistics.
            PublishFile();
            if (_compiledDataFile != null)
                EndReport();
        }

        private void EndReport()
        {
            if (!_isReady)
                return;

            // A blank line separates the per-run rows from the mean and median rows.
            _compiledDataFile.WriteLine(string.Empty);

            // Means are taken before the lists are sorted. LINQ Average throws on an empty list,
            // so at least one ApplyRunToDataFile call must have happened.
            string meanLine = string.Format("Mean,{0},{1},{2},{3},{4},?", allSeasons.Average().ToString("F1"), allGoals.Average().ToString("F1"),
                    allCashes.Average().ToString("E3"), allLiquors.Average().ToString("F0"), allHashCoins.Average().ToString("F0"));

            allSeasons.Sort();
            allGoals.Sort();
            allCashes.Sort();
            allLiquors.Sort();
            allHashCoins.Sort();

            // The median is the element at index Count / 2 after sorting, which is the upper
            // middle value for even counts. For [1, 2, 3, 5] it picks index 2, giving 3, with no
            // averaging.
            string medianLine = string.Format("Median,{0},{1},{2},{3},{4},?", allSeasons[allSeasons.Count / 2], 
                allGoals[allGoals.Count / 2],allCashes[allCashes.Count / 2].ToString("E3"), 
                allLiquors[allLiquors.Count / 2].ToString("F0"), allHashCoins[allHashCoins.Count / 2].ToString("F0"));

            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                //mean
                meanLine += "," + allBusinessCustomers[businessData].Average().ToString("F0");
                meanLine += "," + allBusinessRenovations[businessData].Average().ToString("F0");
                meanLine += "," + allBusinessCards[businessData].Average().ToString("F0");

                allBusinessCustomers[businessData].Sort();
                allBusinessRenovations[businessData].Sort();
                allBusinessCards[businessData].Sort();

                // The customer list's count is used as the index for renovations and cards too.
                // This holds because each snapshot adds one value to all three lists.
                medianLine += "," + allBusinessCustomers[businessData][allBusinessCustomers[businessData].Count / 2];
                medianLine += "," + allBusinessRenovations[businessData][allBusinessCustomers[businessData].Count / 2];
                medianLine += "," + allBusinessCards[businessData][allBusinessCustomers[businessData].Count / 2];
            }

            foreach (var characterData in DataManager.instance.allCharacterDatas)
            {
                meanLine += "," + allCharacterLevels[characterData].Average().ToString("F0");
                meanLine += "," + allCharacterCards[characterData].Average().ToString("F0");

                allCharacterLevels[characterData].Sort();
                allCharacterCards[characterData].Sort();

                medianLine += "," + allCharacterLevels[characterData][allCharacterLevels[characterData].Count / 2];
                medianLine += "," + allCharacterCards[characterData][allCharacterCards[characterData].Count / 2];
            }

            _compiledDataFile.WriteLine(meanLine);
            // The median line is written without a trailing newline and is the last content before
            // the file is closed.
            _compiledDataFile.Write(medianLine);

            _compiledDataFile.Flush();
            _compiledDataFile.Close();
        }

        private void HandleLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (_errorsInOutput)
            {
                // Only errors, exceptions and asserts are copied. Warnings and plain logs are
                // ignored.
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    if (_simulationOutput != null)
                    {
                        _simulationOutput.WriteLine(condition + "," + stackTrace);
                    }
                }
            }
        }

        #endregion
    }
}
