/*
 * Static helper routines for an allocation workflow that mostly work with paths relative to the
 * current directory. Several of them find lab folders under ../Test or list them in a CSV, run an
 * external program in each folder one at a time, and then collect what it wrote.
 * GeneratePortfolioPnl is the shared last step: it sums the AggregatedPnlSeries.csv of each
 * subfolder into one series in the parent folder. CopyPnlOut and GetPnlDirectories share the
 * static _listInputPnlPath list. CopyRunCopy and CopyRun change Environment.CurrentDirectory,
 * which moves every relative path used by later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALib;
using ALib.Data.CSVOperation;
using ALib.Data.IO;
using ALib.Math.Statistics;
using ALib.Misc;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;

namespace AllocationLab.Misc
{
	public class Helper
	{
		/// <summary>
		/// Writes one empty CSV for each calendar day, named yyyyMMdd.csv under
		/// Output_EmptyDailyBar. Both ends are included, so a three-day range gives three files.
		/// </summary>
		public static void GenerateEmptyDailyBarData(string startDateString,string endDateString)
		{
			var startDate = DateTimeConverter.ToDate (startDateString);
			var endDate = DateTimeConverter.ToDate (endDateString);
			GoodValue.Assert (startDate <= endDate);

			// The same empty list is written for every day, so every file has no lines.
			var emptyListString = new List<string> ();
			for (var date = startDate;	date <= endDate; date = date.AddDays (1))
			{
				string fileName = date.ToString ("yyyyMMdd") + ".csv";
				FilesIO.ToOneFile (emptyListString, new FileInfo ("Output_EmptyDailyBar/" + fileName));
			}
		}

		/// <summary>
		/// Replaces the contents of every 0.Input_SourceData folder found under ../Test with a copy
		/// of ReplaceInputData/0.Input_SourceData.
		/// </summary>
		public static void ReplaceAllocationLabInputData()
		{
			var sourceDirectory	= new DirectoryInfo ("ReplaceInputData/0.Input_SourceData");

			var listDirectory = Dir.GetAllDirectories (new DirectoryInfo ("../Test"), "0.Input_SourceData");

			foreach (var directory in listDirectory) 
			{
				// The search takes a name pattern, so this checks that each match has exactly that
				// name before it is deleted.
				GoodValue.Assert (directory.Name == "0.Input_SourceData");
				// Deleting the folder and creating it again means no file from the old input is
				// left beside the copied ones.
				directory.Delete (true);
				directory.Create ();
				Dir.CopyFolder (sourceDirectory, directory, true);
				Console.WriteLine (string.Format ("Replace Input Data to {0}", directory.FullName));
			} 
		}

		/// <summary>
		/// Runs each _StartAll.bat found under ../Test, one after another, from its own folder.
		/// </summary>
		public static void RunAllAllocationLabStartAll()
		{
			List<FileInfo> listStartAllFileInfo = Dir.GetAllFiles (new DirectoryInfo ("../Test"), "_StartAll.bat");

			foreach (var startAllFileInfo in listStartAllFileInfo) 
			{
				var process = new Process ();
				// Only the bare file name is given. With UseShellExecute set, the working
				// directory is where the batch file is found, and relative paths inside it resolve
				// from there as well.
				process.StartInfo.FileName = "_StartAll.bat";
				process.StartInfo.WorkingDirectory = startAllFileInfo.Directory.FullName;
				process.StartInfo.UseShellExecute = true;

				process.Start ();
				// Waiting makes the runs strictly sequential, so two labs never run at once.
				process.WaitForExit ();
			} 
		}

		/// <summary>
		/// Filled by GetPnlDirectories and read by CopyPnlOut. Because it is static, entries stay
		/// between calls unless it is cleared.
		/// </summary>
		static List<string> _listInputPnlPath = new List<string>();

		/// <summary>
		/// First sums the PnL series inside each 3.Output_NewPnlSeries folder under ../Test. It
		/// then rebuilds AllocationLabResult_Output from scratch, with one flattened copy of each
		/// of those folders.
		/// </summary>
		public static void CollectAllocationLabResult()
		{
			var listDirectory = Dir.GetAllDirectories (new DirectoryInfo ("../Test"), "3.Output_NewPnlSeries");

			foreach (var directory in listDirectory) 
			{
				GoodValue.Assert (directory.Name == "3.Output_NewPnlSeries");
				GeneratePortfolioPnl (directory.FullName);
			}

			var projectPath = new DirectoryInfo ("../Test").FullName;

			if (Directory.Exists ("AllocationLabResult_Output/"))
			{
				Dir.DeleteDirectory ("AllocationLabResult_Output/", true);
			}

			foreach (var directory in listDirectory) 
			{
				// Builds a flat name from the path. For example,
				// <project>/A/B/WorkSpace/3.Output_NewPnlSeries becomes A/B after both prefix and
				// suffix are removed, and then AllocationLabResult_Output/A#B. The matches assume
				// '/' separators.
				var outputFileName = @"AllocationLabResult_Output/"  + directory.FullName
					.Replace (projectPath + "/", "")
					.Replace (@"/WorkSpace/3.Output_NewPnlSeries", "")
					.Replace ("/", "#");
				var outputDirectoryInfo = new DirectoryInfo (outputFileName);
				Dir.CopyFolder (directory, outputDirectoryInfo, true);
			}
		}

		/// <summary>
		/// Reads AggregatedPnlSeries.csv in each directory that Dir.GetAllDirectories returns. It
		/// takes column 0 as an integer time and column 1 as PnL, sums the PnL per time, and writes
		/// the total to inputPath/AggregatedPnlSeries.csv. For example, A holding "1,2.5" and "2,1"
		/// plus B holding "1,-0.5" gives "1,2" and "2,1".
		/// </summary>
		private static void GeneratePortfolioPnl(string inputPath)
		{
			var subDirectoryList = Dir.GetAllDirectories (new DirectoryInfo (inputPath), "*");

			// The sorted keys make the output rows come out in ascending time. A time missing from
			// some subfolders just gets no contribution from them.
			var totalPnl = new SortedList<int, double>();

			foreach (var subDirectory in subDirectoryList) 
			{
				var pnlFilePath = Path.Combine (subDirectory.FullName, "AggregatedPnlSeries.csv");
				var pnlFileList = CSVEditor.Open (pnlFilePath);
				foreach (var pnlLine in pnlFileList) 
				{
					var time = int.Parse (pnlLine [0]);
					var pnl = double.Parse (pnlLine [1]);
					if (!totalPnl.ContainsKey (time)) 
					{
						totalPnl.Add (time, 0);
					}
					totalPnl [time] += pnl;
				}
			}
			var listString = new List<string> ();
			foreach (var item in totalPnl) 
			{
				listString.Add (item.Key.ToString () + "," + item.Value.ToString ());
			}
			var outputFilePath = Path.Combine (inputPath, "AggregatedPnlSeries.csv");
			var outputFileInfo = new FileInfo (outputFilePath);
			FilesIO.ToOneFile (listString, outputFileInfo);
		}

		/// <summary>
		/// Each IoList row has four columns: the source PnL folder, the lab folder, the destination
		/// for Allocation.txt, and a result name under CopyRunCopyOutput/AllocatedPnl. For each row
		/// it copies the inputs in, runs the client, copies Allocation.txt and
		/// 3.Output_NewPnlSeries out, and then sums the copied series.
		/// </summary>
		public static void CopyRunCopy()
		{
			var listIo = CSVEditor.Open ("CopyRunCopyInput/IoList.csv");


			// This is built before the loop changes Environment.CurrentDirectory, so it keeps
			// pointing under the starting directory.
			var outputDir = new DirectoryInfo ("CopyRunCopyOutput/AllocatedPnl");

			foreach (var io in listIo) 
			{
				GoodValue.Assert (io.Length == 4);
				//Input
				var sourceDir = new DirectoryInfo (io [0]);
				//Output
				Environment.CurrentDirectory = io [1];
				// This resolves inside the lab folder io[1], because that was just made the
				// current directory.
				var targetDirectory = new DirectoryInfo (Path.Combine (Environment.CurrentDirectory, "0.Input_SourceData/Pnl"));
				GoodValue.Assert (sourceDir.Exists);
				Dir.CopyFolder (sourceDir, targetDirectory, true,true);
				var process = new Process ();
				process.StartInfo.FileName = "WinRemoteClient_AlphaCmd.exe";
				process.StartInfo.WorkingDirectory = Path.Combine(io [1],"_AllocationLabClient");
				process.StartInfo.UseShellExecute = true;
				process.Start ();
				// The wait ensures that Allocation.txt and the output series exist before they are
				// copied below.
				process.WaitForExit ();

				//Allocation.txt
				var sourceFile = new FileInfo (Path.Combine (Environment.CurrentDirectory, "0.Input_SourceData/Pnl/Allocation.txt"));
				GoodValue.Assert (sourceFile.Exists);
				var targetFile = new FileInfo(io [2]);
				// Creates the destination folder if needed. The CopyTo call then overwrites any
				// earlier Allocation.txt there.
				if (!targetFile.Directory.Exists)
					targetFile.Directory.Create ();
				sourceFile.CopyTo (targetFile.FullName,true);

				//3.Output_NewPnlSeries
				var sourceOutputDir = new DirectoryInfo (Path.Combine (Environment.CurrentDirectory, "3.Output_NewPnlSeries"));
				Dir.CopyFolder (sourceOutputDir, new DirectoryInfo (Path.Combine (outputDir.FullName, io [3])), true,true);
				// Produces the combined series from the per-subfolder series that were just
				// copied.
				GeneratePortfolioPnl (Path.Combine (outputDir.FullName, io [3]));
			}

		}
		/// <summary>
		/// Same flow as CopyRunCopy, but each three-column row only copies its source into the
		/// lab's Traders folder and runs the client. Nothing is collected afterwards.
		/// </summary>
		public static void CopyRun()
		{
			var listIo = CSVEditor.Open ("CopyRunCopyInput/IoList.csv");


			foreach (var io in listIo) 
			{
				GoodValue.Assert (io.Length == 3);
				//Input
				var sourceDir = new DirectoryInfo (io [0]);
				//Output
				Environment.CurrentDirectory = io [1];
				var targetDirectory = new DirectoryInfo (Path.Combine (Environment.CurrentDirectory, "Traders"));
				GoodValue.Assert (sourceDir.Exists);
				Dir.CopyFolder (sourceDir, targetDirectory, true,true);
				var process = new Process ();
				process.StartInfo.FileName = "WinRemoteClient_AlphaCmd.exe";
				process.StartInfo.WorkingDirectory = Path.Combine(io [1],"_AllocationLabClient");
				process.StartInfo.UseShellExecute = true;
				process.Start ();
				process.WaitForExit ();
			}

		}
		/// <summary>
		/// Reads Allocation.txt in workingPath. Each immediate subfolder whose entry reads 0 is
		/// moved to &lt;parent of workingPath&gt;/X/&lt;timestamp&gt;/&lt;name&gt;.
		/// </summary>
		public static void ClearByAllocationTxt(string workingPath)
		{
			var allocationConfig = new Configuration (Path.Combine (workingPath, "Allocation.txt"));

			var directories = new DirectoryInfo (workingPath).GetDirectories ();
			// The timestamp is taken once, so all folders moved in one call land in the same dated
			// folder.
			var dateString = DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF");
			foreach (var directory in directories) 
			{
				if (allocationConfig.GetDouble (directory.Name) == 0) 
				{
					var targetDir = new DirectoryInfo (directory.Parent.Parent.FullName + "/X/" + dateString);
					Dir.CreateFolder (targetDir, false);
					directory.MoveTo (targetDir.FullName + "/" + directory.Name);
				}
			}
		}


		/// <summary>
		/// Empties outputPath, then copies every leaf folder that holds AggregatedPnlSeries.csv to
		/// outputPath/&lt;leaf name&gt;. Leaves that share a name are copied into the same target.
		/// </summary>
		public static void CopyPnlOut(string inputPath, string outputPath)
		{
			Dir.DeleteDirectory (outputPath, true);
			// Clearing first stops paths found by an earlier call from being copied again.
			_listInputPnlPath.Clear ();
			GetPnlDirectories (inputPath);
			foreach (var pnlPath in _listInputPnlPath) 
			{
				var inputDir = new DirectoryInfo (pnlPath);
				Dir.CopyFolder (inputDir, new DirectoryInfo (Path.Combine (outputPath, inputDir.Name)), true,true);
			}
		}

		/// <summary>
		/// Depth-first walk that records only leaf folders, meaning folders with no subfolders,
		/// that contain AggregatedPnlSeries.csv. If A holds the file and also has a subfolder B
		/// that holds it, only B is recorded.
		/// </summary>
		private static void GetPnlDirectories(string path)
		{
			var files = Directory.GetFiles(path);
			var directories = Directory.GetDirectories(path);

			if (directories.Length == 0)
			{
				foreach (var file in files)
				{
					var fileName = Path.GetFileName(file);
					if (fileName == "AggregatedPnlSeries.csv")
					{
						var directoryName = Path.GetDirectoryName(file);
						_listInputPnlPath.Add (directoryName);
					}
				}
			}


			foreach (var directory in directories)
			{
				GetPnlDirectories(directory);
			}

		}

		/// <summary>
		/// Converts each amount in Allocation.csv into its base currency and sums the results per
		/// base currency. From those sums it derives borrowing targets, writes them, and also keeps
		/// a running per-currency maximum of those targets across runs.
		/// </summary>
		public static void BaseAllocationToInitX()
		{
			var inputDirectoryInfo = new DirectoryInfo ("BaseAllocationToInitX_Input");
			var outputDirectoryInfo = new DirectoryInfo ("BaseAllocationToInitX_Output");

			if(!outputDirectoryInfo.Exists)
				outputDirectoryInfo.Create ();

			var exchangeRatesCacheRealCsvTempFileInfo = new FileInfo (Path.Combine (outputDirectoryInfo.FullName, "ExchangeRatesCacheRealCsvTemp.csv"));
			if (exchangeRatesCacheRealCsvTempFileInfo.Exists)
				exchangeRatesCacheRealCsvTempFileInfo.Delete ();


			using (var exchangeRatesCacheStreamReader = new StreamReader (Path.Combine(inputDirectoryInfo.FullName,"ExchangeRatesCache.csv")))
			{
				// Turns a one-pair-per-line object such as "A": 2, into the row A,2. Commas are
				// removed before colons become commas; in the other order the new separators would
				// be erased too.
				var exchangeRatesCache = exchangeRatesCacheStreamReader.ReadToEnd ().Replace("{","").Replace("}","").Replace(",","").Replace(":",",").Replace("\"","").Replace(" ","");

				using (var writer = new StreamWriter (exchangeRatesCacheRealCsvTempFileInfo.FullName))
				{
					writer.Write (exchangeRatesCache);
				}
			}

			var listExchangeRatesCache = CSVEditor.Open (exchangeRatesCacheRealCsvTempFileInfo.FullName);

			var exchangeRateDic = new Dictionary<string, double> ();
			foreach(var line in listExchangeRatesCache)
			{
				// Each currency must appear once, since Dictionary.Add throws on a duplicate key.
				exchangeRateDic.Add (line [0], Double.Parse (line [1]));
			}

			var baseCurrencyMappingDic = new Dictionary<string, string> ();
			var listBaseCurrencyMapping = CSVEditor.Open (Path.Combine(inputDirectoryInfo.FullName,"BaseCurrencyMapping.csv"));

			foreach(var line in listBaseCurrencyMapping)
			{
				baseCurrencyMappingDic.Add (line [0], line [1]);
			}


			var listInitXString = CSVEditor.Open (Path.Combine(inputDirectoryInfo.FullName,"Allocation.csv"));
			var listToEditString = new List<string[]> ();

			var allocation_synBase = new Dictionary<string, double> ();

			foreach (var initX in listInitXString) 
			{
				var tempInitXInfo = initX [0];
				// Takes the third segment from the end after splitting on '\' and '@', and then
				// its part before the first '_'. For example, a\P_1\b@c gives P_1 and then the
				// pair P.
				var tempArray = tempInitXInfo.Split (new[] { "\\", "@" }, StringSplitOptions.RemoveEmptyEntries);

				var tempAllocationInfo = tempArray [tempArray.Length - 3];
				tempArray = tempAllocationInfo.Split (new[] { "_" }, StringSplitOptions.RemoveEmptyEntries);
				var pairs = tempArray [0];
				var symBase = baseCurrencyMappingDic [pairs];
				var exRate = exchangeRateDic [symBase];
				var amount = double.Parse (initX[1]);

				// Dividing by the rate converts the amount into the base currency: 200 at a rate
				// of 2 gives 100.
				var initXSynBase = amount / exRate;

				// Each output row keeps the original key but carries the converted amount.
				listToEditString.Add (new[]{ tempInitXInfo, initXSynBase.ToString ()});

				if (!allocation_synBase.ContainsKey (symBase)) 
				{
					allocation_synBase.Add (symBase, 0);
				}
				allocation_synBase [symBase] += initXSynBase;
			}

			// The fixed-name file is overwritten on every run, while the timestamped copy keeps
			// each run's result.
			CSVEditor.Save (listToEditString, Path.Combine(outputDirectoryInfo.FullName,"Allocation_BaseCurrency/Allocation_BaseCurrency.csv"));
			CSVEditor.Save (listToEditString, Path.Combine(outputDirectoryInfo.FullName,string.Format("Allocation_BaseCurrency/Allocation_BaseCurrency {0}.csv" ,DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF"))));

			var config = new Configuration (Path.Combine (inputDirectoryInfo.FullName, "LeverageAndBtcSize.txt"));
			var leverage = config.GetDouble ("Leverage");
			var btcSize = config.GetDouble ("BtcSize");
			// Positive values keep the division and scaling below meaningful.
			GoodValue.Assert (leverage > 0);
			GoodValue.Assert (btcSize > 0);
			// Target = sum / leverage × BtcSize × 1,000,000. For example, a sum of 100 with
			// leverage 4 and BtcSize 0.5 gives 25, then 12.5, then 12,500,000.
			var borrwingMaxAllocation_synBase = new Dictionary<string, double> ();
			foreach (var item in allocation_synBase) 
			{
				borrwingMaxAllocation_synBase.Add (item.Key, item.Value);
				borrwingMaxAllocation_synBase [item.Key] /= leverage;
				borrwingMaxAllocation_synBase [item.Key] *= btcSize;
				borrwingMaxAllocation_synBase [item.Key] *= 1000000;
			}
			// The previous Max file is read before the new one is written, so the Max output
			// keeps for each currency the largest target seen across runs, and currencies missing
			// from this run stay at their old value.
			var listOld = new Dictionary<string, double> ();
			if( new FileInfo(Path.Combine(outputDirectoryInfo.FullName, "BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax.csv")).Exists)
			{
				var listBorrowingTarget = CSVEditor.Open (Path.Combine(outputDirectoryInfo.FullName, "BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax.csv"));
				foreach (var borrowingTarget in listBorrowingTarget) 
				{
					// A duplicate currency in the previous Max file throws here.
					listOld.Add (borrowingTarget [0], Double.Parse (borrowingTarget [1]));
				}
			}

			// Merges by taking the larger value: an old 10 and a new 12 keep 12, while an old 15
			// and a new 12 keep 15.
			foreach (var allocation in borrwingMaxAllocation_synBase) 
			{
				if (listOld.ContainsKey (allocation.Key))
					listOld [allocation.Key] = Math.Max (listOld [allocation.Key], allocation.Value);
				else
					listOld.Add (allocation.Key, allocation.Value);
			}


			var borrowingTargetMaxOutputDirectory = new DirectoryInfo (Path.Combine (outputDirectoryInfo.FullName,"BorrowingTarget_BaseCurrencyMax"));
			if (! borrowingTargetMaxOutputDirectory.Exists)
				borrowingTargetMaxOutputDirectory.Create ();

			// The fixed-name Max file written here is the one the next run reads back.
			var borrowingTargetMaxString = CollectionToString.DictionaryToString (listOld, ",");
			FilesIO.ToOneFile (borrowingTargetMaxString, new FileInfo (Path.Combine (outputDirectoryInfo.FullName,string.Format("BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax {0}.csv",DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF")))));
			FilesIO.ToOneFile (borrowingTargetMaxString, new FileInfo (Path.Combine (outputDirectoryInfo.FullName,"BorrowingTarget_BaseCurrencyMax/BorrowingTarget_BaseCurrencyMax.csv")));

			var borrowingTargetOutputDirectory = new DirectoryInfo (Path.Combine (outputDirectoryInfo.FullName,"BorrowingTarget_BaseCurrency"));
			if (! borrowingTargetOutputDirectory.Exists)
				borrowingTargetOutputDirectory.Create ();

			// Holds this run's targets alone, with no maximum applied.
			var borrowingTargetString = CollectionToString.DictionaryToString (borrwingMaxAllocation_synBase, ",");
			FilesIO.ToOneFile (borrowingTargetString, new FileInfo (Path.Combine (outputDirectoryInfo.FullName,string.Format("BorrowingTarget_BaseCurrency/BorrowingTarget_BaseCurrency {0}.csv",DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF")))));
			FilesIO.ToOneFile (borrowingTargetString, new FileInfo (Path.Combine (outputDirectoryInfo.FullName,"BorrowingTarget_BaseCurrency/BorrowingTarget_BaseCurrency.csv")));
		}

		/// <summary>
		/// Picks the newest date-named subfolder of xPath and finds the series files in it that are
		/// alone in their folder. It copies those folders into xResultPath/ZeroAllocation with
		/// weight 1 each and sums them. Finally it lists ZeroAllocation with weight 0 in
		/// xResultPath's Allocation.txt.
		/// </summary>
		public static void AmmendZeroAllocation(string xPath,string xResultPath)
		{
			var directoryInfo = new DirectoryInfo (xPath);
			var subDirectories = directoryInfo.GetDirectories ();

			var listDirectory = new SortedList<DateTime, DirectoryInfo> ();
			foreach (var subDirectory in subDirectories) 
			{
				var date = DateTimeConverter.ToDateTime (subDirectory.Name);
				// Folder names must parse as date-times, and two folders with the same date-time
				// make Add throw.
				listDirectory.Add (date, subDirectory);
			}

			// The sorted keys put the latest date-time last. With no subfolders the index is -1
			// and this throws.
			var listPnlFiles = Dir.GetAllFiles (listDirectory.Values [listDirectory.Count - 1], "AggregatedPnlSeries.csv");
			// Walking backwards lets RemoveAt delete items without skipping any that have not been
			// visited yet.
			for (int i = listPnlFiles.Count-1; i >= 0; i--) 
			{
				// A total of one entry means the series file is the only thing in its folder.
				if (listPnlFiles [i].Directory.GetDirectories ().Length + listPnlFiles [i].Directory.GetFiles ().Length != 1) 
				{
					listPnlFiles.RemoveAt (i);
				}
			}
			var zeroAllocationPath = Path.Combine(xResultPath, "ZeroAllocation");
			var zeroAllocationFolder = new DirectoryInfo(zeroAllocationPath);
			if(zeroAllocationFolder.Exists)
			{
				zeroAllocationFolder.Delete(true);
			}
			zeroAllocationFolder.Create();

			var zeroAllocationFile = new FileInfo(Path.Combine(zeroAllocationPath, "Allocation.txt"));
			// This makes an empty Allocation.txt exist before a Configuration is built on it.
			zeroAllocationFile.Create().Close();
			var zeroAllocationConfig = new Configuration(Path.Combine(zeroAllocationPath, "Allocation.txt"));

			foreach(var pnlFile in listPnlFiles)
			{
				Dir.CopyFolder(pnlFile.Directory, new DirectoryInfo(Path.Combine(zeroAllocationPath, pnlFile.Directory.Name)), true);
				zeroAllocationConfig.AddAttribute(pnlFile.Directory.Name, "1");
			}
			zeroAllocationConfig.AddAttribute("#Scaler", "1");

			zeroAllocationConfig.Save();

			GeneratePortfolioPnl(zeroAllocationPath);

			var resultAllocationConfig = new Configuration(Path.Combine(xResultPath, "Allocation.txt"));
			// A weight of 0 is the value ClearByAllocationTxt uses to pick folders to move away.
			resultAllocationConfig.AddAttribute("ZeroAllocation", "0");
			resultAllocationConfig.Save();
		}

		/// <summary>
		/// Sums column 1 per coin across all input files. For example, A,1.5 in one file plus A,2
		/// and B,3 in another gives A,3.5 and B,3. The totals go to a fixed file and a timestamped
		/// copy.
		/// </summary>
		public static void AddUpBorrowedCoin(string[] inputFilePathArray)
		{
			Dictionary<string, double> borrowedCoinDic = new Dictionary<string, double>();

			foreach(var inputFilePath in inputFilePathArray)
			{
				var tempList = CSVEditor.Open (inputFilePath);

				foreach (var borrowedCoin in tempList) 
				{
					var coin = borrowedCoin [0];
					if (!borrowedCoinDic.ContainsKey (coin)) 
					{
						borrowedCoinDic.Add (coin, 0);
					}

					borrowedCoinDic [coin] += Double.Parse (borrowedCoin [1]);
				}
			}

			var string2Save = CollectionToString.DictionaryToString (borrowedCoinDic, ",");
			var outputDirectoryInfo = new DirectoryInfo ("AggregatedCurrencySizeOutput");

			if(!outputDirectoryInfo.Exists)
				outputDirectoryInfo.Create ();

			FilesIO.ToOneFile (string2Save, new FileInfo ("AggregatedCurrencySizeOutput/AggregatedCurrencySize.csv"));
			FilesIO.ToOneFile(string2Save,new FileInfo(string.Format("AggregatedCurrencySizeOutput/AggregatedCurrencySize {0}.csv",DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF"))));
		}

		public static void ExtractZip(string zipFilePath, string outputPath)
        {
            // Only zipFilePath is checked for null before extraction.
            if (zipFilePath == null) throw new ArgumentNullException("zipFilePath");

            var fz = new FastZip();
            fz.ExtractZip(zipFilePath, outputPath, "");
        }

		/// <summary>
		/// For each top-level CSV, sums column 2 as volume and takes the last row's column 3 minus
		/// the first row's as the range. Files with a range of at least 100 are flagged when
		/// volume/range differs from 1 by more than 0.01.
		/// </summary>
		public  static void CheckTickData(string tickDataPath)
		{
			var fileList = Directory.GetFiles(tickDataPath, "*.csv", SearchOption.TopDirectoryOnly);
			List<string> listProblem = new List<string>();

			foreach (var file in fileList)
			{
				var tickList = CSVEditor.Open(file);
				Console.WriteLine ("Processing " + file);
				if (tickList.Count > 0)
				{
					var timeRange = 0.0;
					var volume = 0.0;
					var startPrice = double.Parse(tickList[0][3]);
					foreach (var tickInfo in tickList)
					{
						volume += double.Parse(tickInfo[2]);
						// This is overwritten on every row, so only the last row's value counts.
						timeRange = double.Parse(tickInfo[3]) - startPrice;

					}

					if (timeRange >= 100)
					{
						// A volume of 1005 over a range of 1000 gives 0.005 and passes, while 1020
						// gives 0.02 and is flagged.
						var discrapency = volume / timeRange - 1.0;

						if (Math.Abs (discrapency) <= 0.01) 
						{
							
						} 
						else 
						{
							listProblem.Add (Path.GetFileName(file)+ "," + volume + "," + timeRange + ",Discrapency=" + discrapency);
						}
					}
				}
			}

			// Both result files are written even when no problem was found, so an empty file means
			// every file passed.
			Dir.CreateFolder (new DirectoryInfo ("CheckingOutput"), false);
			var outputFilePath = @"CheckingOutput/TickDataVolumeError.csv";
			FilesIO.ToOneFile (listProblem, new FileInfo (outputFilePath));
			var outputFilePathWithDatetime = string.Format(@"CheckingOutput/TickDataVolumeError {0}.csv",DateTime.Now.ToString ("yyyyMMdd HHmmss.FFF"));
			FilesIO.ToOneFile (listProblem, new FileInfo (outputFilePathWithDatetime));
			// The warning program runs only when at least one file was flagged, and the method
			// waits for it to exit.
			if (listProblem.Count > 0) 
			{
				var proc = new Process();
				proc.StartInfo.FileName = "TradingPlatform.WarningBoard.exe";
				proc.Start();
				proc.WaitForExit();
			}

		}

	}
}
