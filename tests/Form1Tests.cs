/*
 * Drives the main window through its buttons on the test thread and checks the search through
 * TSP's static fields. Every test runs inside WithMainWindow, which always turns step mode off,
 * presses Exit, stops the thread and waits for the windows to close. While a run works, Pump calls
 * Application.DoEvents until a condition holds or a deadline passes, and a false result fails the
 * assert around it. The tests cover a start from a city file, a failed start, decimal and negative
 * coordinates, closing either run window, step mode, Restart, Exit and Restore from
 * population.txt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TravelingSalesManWindow;
using Xunit;

// TSP keeps its run in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Form1Tests
{
    /// <summary>
    /// Runs a job on the main window as the program shows it, then exits as the Exit button
    /// does; everything stays on the test's own thread, which pumps the window messages.
    /// </summary>
    private static void WithMainWindow(Action<Form1> job)
    {
        // Relative names such as cities.txt and population.txt then resolve in the test output
        // folder.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        Form1 form = new Form1();
        form.Show();
        try
        {
            job(form);
        }
        finally
        {
            // Clears the static TSP.stepMode through the checkbox handler so it does not carry
            // into the next test.
            form.checkBoxStepMode.Checked = false;
            form.buttonExit.PerformClick();
            TSP.StopThread();
            // Waits up to 5 s for every window to close; the result is not checked.
            Pump(() => Application.OpenForms.Count == 0, 5000);
        }
    }

    /// <summary>
    /// Sleeps 5 ms between DoEvents calls; the search thread's Invoke in IncNumMutate blocks until
    /// this loop pumps, so waiting without pumping would stall the run.
    /// </summary>
    private static bool Pump(Func<bool> done, int milliseconds = 30000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done())
        {
            if (watch.ElapsedMilliseconds > milliseconds)
                return false;
            Application.DoEvents();
            System.Threading.Thread.Sleep(5);
        }
        return true;
    }

    private static void Wait(int milliseconds)
    {
        // The condition is never true, so this always pumps for the full time.
        Pump(() => false, milliseconds);
    }

    private static double TourLength(Bodypart[] body)
    {
        double length = 0;
        for (int i = 0; i < body.Length; i++)
            length += body[i].valueComparedTo(body[(i + 1) % body.Length]);
        return length;
    }

    private static string[] Lines(ListBox listBox)
    {
        return listBox.Items.Cast<object>().Select(item => item.ToString()).ToArray();
    }

    [Fact]
    public void Start_ListsCitiesOpensWindowsAndFindsShorterTours()
    {
        WithMainWindow(form =>
        {
            form.buttonStart.PerformClick();

            string[] lines = Lines(form.ConsoleListBox);
            // The default file gives one line per city, 20 in all, plus the allocation line.
            Assert.Equal(21, lines.Length);
            Assert.Equal("City: 1   x: 351 y: 174", lines[0]);
            Assert.Equal("Allocate 20Cities ", lines[20]);
            Assert.True(TSP.form2.Visible && TSP.graphic.Visible);
            Assert.False(form.buttonStart.Visible);
            Assert.True(form.buttonRestart.Visible);
            Assert.Equal(0.05, TSP.tsp.mutationProb, 10);

            double fileOrderLength = new Individual(TSP.cities, 5).Value;
            Assert.True(Pump(() => TSP.tsp.Best.Value < fileOrderLength && form.textBoxMutations.Text != ""));
            int mutations = int.Parse(form.textBoxMutations.Text);
            Assert.True(Pump(() => int.Parse(form.textBoxMutations.Text) > mutations));
            // Best.Value, built from segment sums, has to equal a direct recount of the closed
            // tour.
            Assert.Equal(TourLength(TSP.tsp.Best.Body), TSP.tsp.Best.Value, 6);
        });
    }

    [Fact]
    public void Start_WithoutFileName_OpensNoWindow()
    {
        WithMainWindow(form =>
        {
            form.textBoxFile.Text = "";
            form.buttonStart.PerformClick();

            Assert.Null(TSP.tsp);
            Assert.Single(Application.OpenForms.Cast<Form>());
            Assert.True(form.buttonStart.Visible);
            Assert.False(form.buttonRestart.Visible);
            Assert.Equal("No run started: see the console", Lines(form.ConsoleListBox).Last());
        });
    }

    [Fact]
    public void Start_ReadsDecimalCoordinatesOnEveryMachineAndDrawsNegativeOnesInTheWindow()
    {
        WithMainWindow(form =>
        {
            string file = Path.GetTempFileName();
            // Read as 99 and 36 for the first city and 20 for the second city's y, so fractions
            // are dropped.
            File.WriteAllText(file, "1 99.5 36.25\n2 -10.0 20.75\n3 50.9 80.1\nEOF\n");
            form.textBoxFile.Text = file;
            form.buttonStart.PerformClick();
            File.Delete(file);

            Assert.Equal(3, TSP.cities.Length);
            Assert.Equal(99, TSP.cities[0].x);
            Assert.Equal(36, TSP.cities[0].y);
            Assert.Equal(20, TSP.cities[1].y);

            // Where DrawCities puts each city, from the scale and offsets the drawing set up.
            float Field(string name) => (float)typeof(TSPGraphic).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TSP.graphic);
            foreach (City city in TSP.cities)
            {
                // The pixel formula must land inside the client area, including for the city at x
                // = -10.
                Assert.InRange((city.x - Field("minCitysizeXf")) * Field("multplySizef") + Field("offs"), 0, TSP.graphic.ClientSize.Width);
                Assert.InRange((city.y - Field("minCitysizeYf")) * Field("multplySizef") + Field("offs"), 0, TSP.graphic.ClientSize.Height);
            }
        });
    }

    [Fact]
    public void ClosingEitherRunWindow_EndsRunClosesTheOtherAndBringsStartBack()
    {
        WithMainWindow(form =>
        {
            form.buttonStart.PerformClick();
            TSPGraphic graphic = TSP.graphic;
            TSP.form2.Close();
            // Closing form2 ends the thread and disposes the graphic window; the second half does
            // the same the other way round.
            Assert.True(Pump(() => !TSP.tspThread.IsAlive));
            Assert.True(graphic.IsDisposed);
            Assert.True(form.buttonStart.Visible && form.buttonRestore.Visible);
            Assert.False(form.buttonRestart.Visible);

            form.buttonStart.PerformClick();
            TSPForm2 form2 = TSP.form2;
            TSP.graphic.Close();
            Assert.True(Pump(() => !TSP.tspThread.IsAlive));
            Assert.True(form2.IsDisposed);
            Assert.True(form.buttonStart.Visible);
        });
    }

    [Fact]
    public void StepMode_StopsAfterEachBetterTourUntilStep()
    {
        WithMainWindow(form =>
        {
            form.checkBoxStepMode.Checked = true;
            form.buttonStart.PerformClick();
            Wait(1200);
            Assert.Equal(0, TSP.tsp.iterIndex);
            double before = TSP.tsp.bestVal;

            form.buttonStep.PerformClick();
            Assert.True(Pump(() => TSP.tsp.iterIndex > 0));
            Wait(1200);
            // After one Step the run moves on and stops again, so the index stays put over the
            // next 1.2 s while the best has improved.
            int stoppedAt = TSP.tsp.iterIndex;
            Wait(1200);
            Assert.Equal(stoppedAt, TSP.tsp.iterIndex);
            Assert.True(TSP.tsp.bestVal < before);
        });
    }

    [Fact]
    public void Restart_StartsOverFromFileOrderAndClearsTheLists()
    {
        WithMainWindow(form =>
        {
            form.checkBoxStepMode.Checked = true;
            form.buttonStart.PerformClick();
            // Each Step waits for a shorter best tour, so form2's list gains lines beyond its two
            // headers.
            for (int i = 0; i < 3; i++)
            {
                double best = TSP.tsp.bestVal;
                form.buttonStep.PerformClick();
                Assert.True(Pump(() => TSP.tsp.bestVal < best));
            }
            ListBox lines = (ListBox)TSP.form2.Controls["ConsoleListBox"];
            Assert.True(lines.Items.Count > 2);

            TSP old = TSP.tsp;
            form.buttonRestart.PerformClick();
            // Restart leaves only the two header lines; the second lists cities 1 to 20 in file
            // order, and generation counting restarts at 0.
            Assert.True(Pump(() => lines.Items.Count == 2));
            Wait(700);

            Assert.NotSame(old, TSP.tsp);
            Assert.Equal(0, TSP.tsp.iterIndex);
            Assert.StartsWith("Iter: 0 Pop: 50 ", Lines(lines)[0]);
            Assert.Equal("cityno:   1  2  3  4  5  6  7  8  9  10  11  12  13  14  15  16  17  18  19  20", Lines(lines)[1]);
            Assert.True(TSP.tspThread.IsAlive);
        });
    }

    [Fact]
    public void Exit_EndsRunAndClosesEveryWindow()
    {
        WithMainWindow(form =>
        {
            form.buttonStart.PerformClick();
            form.buttonExit.PerformClick();

            Assert.True(form.IsDisposed && TSP.form2.IsDisposed && TSP.graphic.IsDisposed);
            Assert.True(Pump(() => !TSP.tspThread.IsAlive));
        });
    }

    [Fact]
    public void Restore_GoesOnFromTheRunStoredEveryNumOfIterGenerations()
    {
        WithMainWindow(form =>
        {
            File.Delete("population.txt");
            // Deleting population.txt first means only this run's store can be found; a per mille
            // of 1 is used here.
            form.textBoxPromille.Text = "1";
            form.buttonStart.PerformClick();
            TSP run = TSP.tsp;
            // Runs past NUM_OF_ITER generations, allowing up to 120 s, so the population has been
            // written at least once.
            Assert.True(Pump(() => run.iterIndex > TSP.NUM_OF_ITER, 120000));
            TSP.form2.Close();
            TSP.StopThread();
            Assert.True(File.Exists("population.txt"));

            // Bounds as a new session has them, before any city file is read.
            TSPGraphic.minCitysizeX = TSPGraphic.minCitysizeY = 1000000;
            TSPGraphic.maxCitysizeX = TSPGraphic.maxCitysizeY = 0;
            // The text 0 is passed on Restore, yet the restored rate is the stored 0.001.
            form.textBoxPromille.Text = "0";
            form.buttonRestore.PerformClick();

            TSP restored = TSP.tsp;
            Assert.NotSame(run, restored);
            Assert.True(TSP.form2.Visible && TSP.graphic.Visible);
            Assert.Equal(TSP.NUM_OF_ITER, restored.iterIndex);
            Assert.Equal(0.001, restored.mutationProb, 10);
            Assert.Equal(50, restored.population.Count);
            // Compared as sorted strings, so the restored best tour must hold the file's cities,
            // possibly in another order.
            Assert.Equal(
                TSP.cities.Select(c => c.no + " " + c.x + " " + c.y).OrderBy(s => s),
                restored.Best.Body.Cast<City>().Select(c => c.no + " " + c.x + " " + c.y).OrderBy(s => s));
            Assert.Equal(TourLength(restored.Best.Body), restored.Best.Value, 6);
            Assert.True(restored.Best.Value >= run.Best.Value);
            // Restore has to set the drawing bounds from the stored cities again, replacing the
            // reset values above.
            Assert.Equal(new[] { 67, 58, 951, 866 }, new[] { TSPGraphic.minCitysizeX, TSPGraphic.minCitysizeY, TSPGraphic.maxCitysizeX, TSPGraphic.maxCitysizeY });
        });
    }

    [Fact]
    public void Restore_WithoutWholePopulationFile_OpensNoWindow()
    {
        WithMainWindow(form =>
        {
            File.Delete("population.txt");
            form.buttonRestore.PerformClick();

            // With no file, TSP.tsp exists but has no best, which startRun treats as a failed
            // start.
            Assert.Null(TSP.tsp.Best);
            Assert.Single(Application.OpenForms.Cast<Form>());
            Assert.True(form.buttonStart.Visible && form.buttonRestore.Visible);

            // A file cut off after the best tour and one of its 50 tours.
            Bodypart[] body = { new City(1, 0, 0), new City(2, 30, 40), new City(3, 60, 0) };
            using (BinaryWriter bw = new BinaryWriter(File.Create("population.txt")))
            {
                bw.Write(0);
                bw.Write(0.01);
                bw.Write(50);
                bw.Write(body.Length);
                // Each store writes valueAtLastDivision, limit and segment count, then x, y and
                // number per city; with limit 1 and one segment the value is 50 + 50 + 60 = 160.
                new Individual(body, 1).store(bw);
                new Individual(body, 1).store(bw);
            }
            form.buttonRestore.PerformClick();
            File.Delete("population.txt");

            Assert.Null(TSP.tsp.Best);
            Assert.Single(Application.OpenForms.Cast<Form>());
            Assert.Equal("No run started: see the console", Lines(form.ConsoleListBox).Last());
        });
    }
}
