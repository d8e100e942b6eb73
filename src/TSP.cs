using System;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace TravelingSalesManWindow {
	public class TSP:IThreadRunnable {
		public  static	bool					stepMode	= false;
		public  static	bool					step	= false;
		private static	volatile bool			Pause   = false;
		internal const			int				COMPETING_PART = 10;
		internal const			int				MATING_PART = 10;
		internal const			int				NUM_OF_ITER = 10000;
		internal				Individual		bestSoFarInd;
		internal				ArrayList		population;
		internal				double			bestVal;
		internal				double			mutationProb;
		internal				int				iterIndex = 0;
		internal		String			TSPstore = "population.txt";
		private long stopTime = 0;
		private long partStart = 0;
		private long sinceStart = 0;

		private double partTimeD = 0;

		public static Form1 form1;
		public static SupportClass.ThreadClass tspThread;
		public static System.Threading.Thread Thread2;
		public static TSP tsp;
		public static TSPForm2 form2;
		public static TSPGraphic graphic;

		public static City[] cities;
		public static	ArrayList vec;
		public static	volatile int		drawingNow= 0;

		private bool setRunning;
		private static int whoIsFirst;

		public virtual Individual Best {
			get {
				return this.bestSoFarInd;
			}
		}

		public TSP(City[] cities, int limit, int numOfInd, double mutationProb) {
			this.population =  ArrayList.Synchronized(new ArrayList(numOfInd));
			this.mutationProb = mutationProb;
			// Every tour starts as a clone of one individual built from the city order in the
			// file.
			Individual indiv = new Individual(cities, limit);
			for (int i = 0; i < numOfInd; i++) {
					population.Add(indiv.Clone());
			}
			Console.WriteLine("Creating {0} individs", numOfInd);
			this.bestSoFarInd = (Individual)indiv.Clone();
			this.bestVal = bestSoFarInd.Value;
		}

		/// <summary>
		/// Restores a run from TSPstore in the layout store() writes: iteration, mutation
		/// probability, population size, tour length, the best tour, then every tour. On a read
		/// error Best is null, so no run starts.
		/// </summary>
		public TSP( double mutationProb)
		{
			BinaryReader br = null;
			try {
				FileStream fs1 = new FileStream( TSPstore, FileMode.Open, FileAccess.Read );
				br = new BinaryReader( fs1 );
				this.population =  ArrayList.Synchronized(new ArrayList(10));
				this.iterIndex = br.ReadInt32();
				this.mutationProb = br.ReadDouble();
				int popSize = br.ReadInt32();
				int indSize = br.ReadInt32();
				CityCreator creator = new CityCreator(indSize);
				bestSoFarInd = new Individual(br, indSize,creator);
				for (int i=0; i < popSize; i++)
					population.Add(new Individual(br, indSize, creator));

				this.bestVal = bestSoFarInd.Value;
			}catch (Exception e) {
				Console.Out.WriteLine(e.ToString());
				bestSoFarInd = null;
			}finally {
				if (br != null)
					br.Close();
			}
			// A positive argument overrides the stored probability; 0 or less keeps the stored
			// value.
			if (mutationProb > 0)
				this.mutationProb = mutationProb;
		}

		static bool whoAmIFirst = true;
		public   enum whoCanAbort{form1, form1Exit, form2,graphic, tspThread };

		public static void StopThread(){
			if (tspThread != null )  {
				if ( tspThread.IsAlive ) {
					tspThread.Abort();
					tspThread.Join();
				}
			}
		}

		public static void PauseFunc(bool pause){
			Pause = pause;
		}

		public static void abortThreadAndWindow(whoCanAbort who){
			if (whoAmIFirst){
				whoAmIFirst = false;
				// Only the first caller proceeds; nested calls that come from the Close calls
				// below return at once until whoAmIFirst is set again at the end.
				whoIsFirst = who.GetHashCode();
			}
			else
				return;
			// The caller is never closed here. Form1 closes only when it asked to exit itself, so
			// a plain form1 call keeps the main window open.
			if (who != whoCanAbort.tspThread )
				if (tspThread != null	&& tspThread.IsAlive){
					form1.SetStartButtonVisib = 0;
					tspThread.Abort();
				}
			if (who != whoCanAbort.graphic)
				if (graphic != null	&& graphic.Enabled){
					graphic.Close();
				}
			if (who != whoCanAbort.form2)
				if (form2 != null	&& form2.Enabled) {
					form2.Close();
				}
			if (who == whoCanAbort.form1Exit)
				if (form1 != null && form1.Enabled){
					form1.Close();
				}
			whoAmIFirst = true;
		}

		public static void RunFirst(){
			form2 = new TSPForm2();
			form2.StartPosition = FormStartPosition.Manual;
			form2.Show();
			form2.ListBoxThread = "Thread Started";
			graphic = new TSPGraphic();
			graphic.StartPosition = FormStartPosition.Manual;
			graphic.Show();
			graphic.Initiate();
			StartThread();
		}

		public static void StartThread() {
			form2.Running = true;
			Pause = false;
			tspThread =	new SupportClass.ThreadClass(new ThreadStart( tsp.Run));
			tspThread.Priority = ThreadPriority.Lowest;
			tspThread.Start();
		}

		public static bool TSPRestart(){
			if (vec == null || cities == null) return false;
			// Restores the city order from the loaded list; it returns false when no file has been
			// loaded.
			vec.CopyTo(cities );
			form2.clearConsoleListBox = 0;
			return true;
		}

		//==========================================================================
		public virtual void Run() {
			stopTime = sinceStart = partStart = (DateTime.Now).Ticks;
			showInividual();
			testStep();

			while(true) {
			if (Pause)
				while (Pause) {
					// Polls every 500 ms; the flag is volatile so a UI thread calling PauseFunc is
					// seen here. setRunning defers restoring form2.Running until after one more
					// generation has run.
					form2.Running = false;
					Thread.Sleep(500);
					setRunning = true;
				}

			// Compared as float so tiny rounding differences in Value do not trigger a redraw and
			// a step-mode stop on every generation.
			if((float)(bestSoFarInd.Value)!= (float)bestVal)
			{ showInividual(); 
				bestVal = bestSoFarInd.Value;
				testStep();
			}
			crossOver();
			mutate();
			compete();
			iterIndex++;
			if (iterIndex % NUM_OF_ITER == 0)
				store();
			if (setRunning){
				setRunning = false;
				form2.Running = true;
			}
		}

		}

		private void testStep(){
			if (stepMode) {
				while	(!step){
					form2.Running = false;
					Thread.Sleep(500);
				}
				step = false;
				form2.Running = true;
			}
		}

		private void showInividual() {
			stopTime = (DateTime.Now).Ticks;
			long partTime = stopTime - partStart;
			long sinceTime = stopTime - sinceStart;
			// Ticks are 100 ns, so dividing by 10000 gives milliseconds; 25,000,000 ticks become
			// 2500 ms.
			partTimeD = partTime/10000.0;
			double sinceTimeD = sinceTime/10000.0;
			String tmpStr = partTimeD.ToString();
			String tmpStr2 = sinceTimeD.ToString();
			form2.ListBoxThread = "Iter: "+iterIndex+ " Pop: "+population.Count+" TSP: "+ bestSoFarInd.Value+"  ms: "+tmpStr2+"/"+ tmpStr;
			form2.IterTextSet = iterIndex.ToString();

			form2.TSPLengthSet = bestSoFarInd.Value;
			form2.TimeSet =tmpStr; 

			partStart = (DateTime.Now).Ticks;


//										vykreslit cestu	
			City city = (City)bestSoFarInd.body[0];
			Individual firstInd =(Individual)population[0];
			int numOfCities = firstInd.Body.Length;
			String shout=null;

			City[] tmpCityArray = new City[numOfCities];
			Console.Write("cityno: ");
			shout = "cityno: ";
			for (int j = 0; j < numOfCities; j++ )	{
				city = (City)bestSoFarInd.body[j];
				Console.Write(" {0}",city.no);
				shout += "  "+ city.no;
				tmpCityArray[j] = (City)bestSoFarInd.body[j];
			}
			Console.WriteLine();

			form2.ListBoxThread = shout;
			// Waits until the previous route has been drawn; drawingNow is incremented here and
			// lowered by the drawing side, so at most one route is queued at a time.
			while (drawingNow > 0)
				System.Threading.Thread.Sleep(50);
			drawingNow ++;
			graphic.DrawGraphicThread = tmpCityArray;
		}



		private void store() {
			try {
				FileStream fs = new FileStream(TSPstore, FileMode.Create);
				BinaryWriter bw = new BinaryWriter( fs );
				bw.Write(iterIndex);
				bw.Write(mutationProb);
				bw.Write(population.Count);
				bw.Write(bestSoFarInd.Body.Length);
				bestSoFarInd.store(bw);
				for (int i = 0; i < population.Count; ++i)
					((Individual)population[i]).store(bw);
				bw.Close();
			}catch (Exception e) {
				Console.Out.WriteLine(e.ToString());
			}
		}

		private void crossOver() {

			Individual[] parents = selectCrossOvers();
			// The best tour found so far is always one parent; only the runner-up of the sample,
			// parents[1], is passed in as the other.
			Individual[] offsprings = bestSoFarInd.crossOver(parents[1]);
			for (int i = 0; i < offsprings.Length; i++)
			{
				population.Add(offsprings[i]);
				if ((bestSoFarInd.Value) > offsprings[i].Value)
					bestSoFarInd = (Individual)offsprings[i].Clone();
			}
		}

		private void mutate()
		{
			for (int i = 0; i < population.Count; i++)
			{
				Individual cur = (Individual)population[i];
				double prob = SupportClass.Random.NextDouble();
				if (mutationProb>prob ){ 
					cur.mutate();
					form1.IncNumMutate();
					if ((bestSoFarInd.Value) > (cur.Value))
						bestSoFarInd = (Individual)cur.Clone();
				}
			}
		}

		private void compete() {
			
				// Two tours are removed in each generation, which keeps the population size steady
				// only while crossOver adds exactly two offspring.
				for (int i = 0; i < 2; i++) {
					int loseIndex = selectLoser();
					population.RemoveAt(loseIndex);
				}
		}

		private Individual[] selectCrossOvers() {
			// At least two tours are sampled so that a first and a second best always exist; with
			// 50 tours, 10 percent gives 5, and with 15 tours the floor of 1.5 is raised to 2.
			double coefCrossOver = Math.Max(Math.Floor(population.Count*MATING_PART/100.0),	2);
			int toCrossOvers = (int)coefCrossOver;
			Individual[] inds = getIndividuals(toCrossOvers);
			
			int firstMax = 0;
			int secondMax = 1;
			for (int i = 1; i < inds.Length ; i++) {
				if (inds[firstMax].Value > inds[i].Value) {
					secondMax = firstMax;
					firstMax = i;					
				}else if (inds[secondMax].Value > inds[i].Value) {
					secondMax = i;
				}
			}
			
			Individual[] indv = {inds[firstMax], inds[secondMax]};
			return indv;
		}

		private int selectLoser() {
			// At least two tours are sampled, as in selectCrossOvers.
			int many = (int)Math.Max(Math.Floor(population.Count*COMPETING_PART/100.0),2);
			Individual[] inds = getIndividuals(many);
			int loserIndex = 0;
			for (int i = 1; i < inds.Length ; i++) {
				if (inds[loserIndex].Value < inds[i].Value) {
					loserIndex	= i;
				}
			}
			// The index of the worst sampled tour in population, for RemoveAt.
			return population.IndexOf(inds[loserIndex]);
		}

		private Individual[] getIndividuals(int num) {
		
			Individual[] inds = new Individual[num];
			int[] randoms= new int[num];
			for (int j = 0; j < num; j++){
				// Picks indices from 0 to Count-1; because of rounding, the two end indices are
				// drawn half as often as the others.
				randoms[j] = (int)Math.Round(SupportClass.Random.NextDouble() *	(population.Count-1));	
				bool repeated = false;
				for (int	i = 0; i < j; i++) {
					if (randoms[j] == randoms[i]){
						repeated = true;
						break;
					}//if
				}//for i
				if (repeated) {
					// A duplicate index is redrawn, so the sample holds distinct tours. If num
					// exceeds population.Count this never ends.
					j--;
					continue;
				}
				inds[j] = (Individual)population[randoms[j]];
			}//for j
			return inds;
		}

		/** Opens file for reading*/
		public static StreamReader OpenFile (String fileAddr) {
			if ( ! fileAddr.Contains(":")) {
				String curDir = Directory.GetCurrentDirectory();
				fileAddr = curDir+"\\"+fileAddr;
			}
			if ( ! fileAddr.Contains("."))
				fileAddr += ".txt";
			try {
				FileStream fs = new FileStream( fileAddr, FileMode.Open, FileAccess.Read );
				StreamReader sr = new StreamReader( fs );
				return sr;
			} catch {
				Console.Beep();
				Console.WriteLine("File Error {0}", fileAddr);
				return null;
			}
		}
		/** Widens the drawing's city bounds to take in the city */
		private static void setCitySize(City onlyCity) {
			if (TSPGraphic.maxCitysizeX < onlyCity.x)
				TSPGraphic.maxCitysizeX = onlyCity.x;
			if (TSPGraphic.maxCitysizeY < onlyCity.y)
				TSPGraphic.maxCitysizeY = onlyCity.y;
			if( TSPGraphic.minCitysizeX > onlyCity.x)
				TSPGraphic.minCitysizeX = onlyCity.x;
			if( TSPGraphic.minCitysizeY > onlyCity.y)
				TSPGraphic.minCitysizeY = onlyCity.y;
		}
	//==============================================================================
	// MAIN
		[STAThread]
		public static void StartComputing(String[] args, Form1 form)
		{
			form1 = form;
			if (args.Length == 1 ) {
				int mutPromile = int.Parse(args[0]);
				// The value is per mille, so 5 gives 0.005, as in the four-argument mode.
				double mutationProb = mutPromile / 1000.0;
				tsp = new TSP( mutationProb);
				// The drawing's bounds come from the restored cities, as from a city file.
				TSPGraphic.maxCitysizeY = TSPGraphic.maxCitysizeX = 0;
				if (tsp.Best != null)
					foreach (City onlyCity in tsp.Best.Body)
						setCitySize(onlyCity);
				try	{
					// A one-second pause before the thread starts.
					System.Threading.Thread.Sleep(new TimeSpan(TimeSpan.TicksPerSecond));
				}catch (Exception e){
      		     Console.WriteLine("Exception {0}" , e.Message.GetTypeCode());
				}
				return;
			}
			else if (args.Length != 4) {
				Console.Out.WriteLine("Usage: Cities <filename> <min compositepart size> <number of individuals in pop> <promille - probability to mutate>");
				Environment.Exit(0);
			}

			string filen = args[0];
			StreamReader sr = null;
			try {
				FileStream fs;
				fs = new FileStream(filen, FileMode.Open, FileAccess.Read);
				sr = new StreamReader(fs);

				string inStr="1";
				vec = ArrayList.Synchronized(new ArrayList(10));
				string toParseNo = "1";
				string toParseX = toParseNo;
				string toParseY = toParseX;
				TSPGraphic.maxCitysizeY = 0;
				TSPGraphic.maxCitysizeX =  0;
				// Reading stops at a line whose number is "0" or "EOF". A file that lacks one
				// makes ReadLine return null and throws, and the outer catch reports it.
				while ( (toParseX!="0") && (toParseY!="0")  ) {
					inStr = sr.ReadLine();    // read 1 line
					inStr.Trim();
					String[] tokens = inStr.Split(' ');
					int j=0;
					// Consecutive spaces give empty tokens, so each field skips them. A line with
					// fewer than three fields runs past the array end.
					if (tokens[j]=="") {
						do {
							j++;
						}while (tokens[j] == "");
						toParseNo = tokens[j++];
					}else{
						toParseNo = tokens[j++];
					}
					if( (toParseNo=="0") || (toParseNo=="EOF") ) break;
					if (tokens[j]=="") {
						do {
							j++;
						}while (tokens[j] == "");
						toParseX = tokens[j++];
					}else{
						toParseX = tokens[j++];
					}
					if (tokens[j]=="") {
						do {
							j++;
						}while (tokens[j] == "");
						toParseY = tokens[j];
					}else{
						toParseY = tokens[j];
					}
					if( (toParseNo=="0") || (toParseNo=="EOF") ) break;
					// Decimal commas become points, and double.Parse reads them in the invariant
					// culture on every machine; the fraction is then truncated to an int.
					if (toParseX.Contains(",") || toParseY.Contains(",")) {
						toParseX = toParseX.Replace(',','.');
						toParseY = toParseY.Replace(",",".");
					}
					City onlyCity;
					if (toParseX.Contains(".") || toParseY.Contains(".")){
						int intNo = int.Parse(toParseNo.Trim());				
						double doubleX = double.Parse(toParseX.Trim(), CultureInfo.InvariantCulture);				
						double doubleY = double.Parse(toParseY.Trim(), CultureInfo.InvariantCulture);				
						onlyCity = new City( intNo, (int)doubleX,(int)doubleY );
					}else{
						int intNo = int.Parse(toParseNo.Trim());			
						int intX = int.Parse(toParseX.Trim());				
						int intY = int.Parse(toParseY.Trim());
						onlyCity = new City( intNo, intX,intY );
					}

					form1.ListBox( "City: "+toParseNo+"   x: "+toParseX+" y: "+toParseY);				

					// Cities that City.same reports as equal are skipped, so the tour never holds
					// the same city twice.
					bool repeatCity = false;
					for( int i = 0; i < vec.Count; i++ ){
						if (onlyCity.same((City)(vec[i]) ) ){
							repeatCity = true;
							break;
						}
					}
					if (repeatCity)
						continue;
					vec.Add(onlyCity);
					setCitySize(onlyCity);
				}
				cities = new City[vec.Count];
				vec.CopyTo(cities);

				form1.ListBox( "Allocate "+vec.Count+"Cities ");

				double mutationProb = int.Parse(args[3]);
				tsp = new TSP(cities, int.Parse(args[1]), int.Parse(args[2]), mutationProb / 1000.0);
				try	{
					System.Threading.Thread.Sleep(new TimeSpan(TimeSpan.TicksPerSecond));
				}catch (Exception e){
					form1.ListBox( "Exception "+e.Message.GetTypeCode());
				}
			} catch (Exception e) {
				Console.Out.WriteLine(e.ToString());
			}finally {
				if (sr != null)
					sr.Close();
			}
			Console.WriteLine("main Finished");
		}
	}




	internal delegate void DrawGraphicThread1(City[] cities);
	internal delegate void SetIterCallback(string text);
	internal delegate void SetTSPLengthCallback(double state);
	internal delegate void SetTextCallback(string text);
	internal delegate void SetTimeCallback(string text);
	internal delegate void SetlabelRunningCallback(bool state);
}

public interface IThreadRunnable {
	void Run();
}
