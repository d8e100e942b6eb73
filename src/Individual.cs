/*
 * Models a tour for a genetic search: an Individual keeps an ordering of Bodyparts, here City
 * objects, and splits it into Compositepart segments that all share its body array. Each segment
 * sums the edges leading into its entries, and the last segment adds the edge back to the start,
 * so the segment values add up to the closed tour length in Individual.value. Mutation swaps two
 * entries inside one random segment and may split the tour further, and crossOver builds two
 * children from a random cut range. store and the BinaryReader constructor write and read an
 * individual, with CityCreator handing out one shared City per coordinate pair.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;

using System.IO;
using System.Windows.Forms;
using TravelingSalesManWindow.Properties;

	




namespace TravelingSalesManWindow
{
     public class Individual : ICloneable
     {
          internal const int DIVISION_LIMIT = 999;

          internal Bodypart[] body;
          internal System.Collections.ArrayList division;
          /// <summary>
          /// Tour length, truncated to int, recorded by the latest divide; mutate compares against
          /// it before splitting again.
          /// </summary>
          internal int valueAtLastDivision;
		  internal int limit;


		  internal double value;

		  public virtual double Value
		  {
			  get 
			  {
				  return this.value;
			  }
			
		  }


          public virtual Bodypart[] Body
          {
            get 
		    {
                 return this.body;
            }
		  }

   

     /// <summary>
     /// Keeps the caller's array itself, not a copy, so later swaps in mutate reorder that array.
     /// </summary>
     public Individual(Bodypart[] body, int limit)
		 {
		      this.body = body;
		      this.limit = limit;
		      divide(1);
		 }

		/// <summary>
		/// Reads in the order store writes; segment bounds are not stored, only their count, so
		/// divide rebuilds even ones, and valueAtLastDivision is set after divide because divide
		/// overwrites it.
		/// </summary>
		public Individual(BinaryReader din, int length, BodypartCreator creator) {
			int vAtLast = din.ReadInt32();
			this.limit = din.ReadInt32();
			int div = din.ReadInt32();
			Console.Out.WriteLine("vAtLast " + vAtLast + "  limit " + limit + "  size " + div);
			
			int b = 0;
			this.body = new Bodypart[length];
			while (b < length) {
				body[b++] = creator.createBodypart(din);
			}
			
			Console.Out.WriteLine(b);
			divide(div);
			valueAtLastDivision = vAtLast;
		}
		
		
		public virtual void  store(BinaryWriter dout)
		{			
			dout.Write(valueAtLastDivision);
			dout.Write(limit);
			dout.Write(division.Count);
			for (int a = 0; a < body.Length; a++)
			{
				body[a].store(dout);
			}
		}
		
		public virtual void  divide(int len)
		{
			int start, i;
			int end = -1;
			// Example: 20 entries in 3 segments gives avr 6 and ranges 0-5, 6-11 and 12-19, the
			// last taking the remainder; with len 1 the loop does nothing and one segment spans
			// 0-19.
			int avr = body.Length / len;
			division = ArrayList.Synchronized(new ArrayList(10));
			for (start = 0, i = 0; start < len - 1; start++, i += avr)
			{
				end = i + avr - 1;
				division.Add(new Compositepart(i, end, body));
			}
			division.Add(new Compositepart(end + 1, body.Length - 1, body));
			computeValue();
			valueAtLastDivision = (int) value;
		}
		
		public virtual Individual[] crossOver(Individual ind)
		{
			Bodypart[] temp = new Bodypart[body.Length];
			Bodypart[] temp2 = new Bodypart[body.Length];
			
			int from = (int) System.Math.Round(SupportClass.Random.NextDouble() * body.Length);
			int to = (int) System.Math.Round(SupportClass.Random.NextDouble() * body.Length);
			int smallest = System.Math.Min(from, to);
			int largest = System.Math.Max(from, to);
			int i = 0, i2 = 0, i3 = 0;
			for (; i < body.Length; i++)
			{
				if (i >= smallest && i <= largest)
					temp[i2++] = body[i];
				else
					temp2[i3++] = body[i];
			}
			int j;
			int len = i2;
			int p1;
			// Each entry of the other parent goes to temp2 if it lies in the cut range and to temp
			// otherwise, in that parent's order. Example: this A B C D E, range B C, other E D C B
			// A gives B C E D A and A D E C B.
			for (j = 0; j < ind.body.Length; j++)
			{
				bool found = false;
				for (p1 = 0; p1 < len; p1++)
				{
					// City does not override Equals, so entries match only when they are the same
					// object, as the shared Cities from CityCreator are.
					if (temp[p1].Equals(ind.body[j]))
					{
						temp2[i3++] = ind.body[j];
						found = true;
						break;
					}
				}
				if (!found)
					temp[i2++] = ind.body[j];
			}
			Individual[] individuals = new Individual[2];
			individuals[0] = new Individual(temp, limit);
			individuals[1] = new Individual(temp2, limit);
			// The constructor's single segment is replaced by the parents' average count, rounded
			// down: 3 and 4 segments give 3.
			individuals[0].divide((division.Count + ind.division.Count) / 2);
			individuals[1].divide((division.Count + ind.division.Count) / 2);
			return individuals;
		}
		
		public virtual void  mutate()
		{
			int temp = (int) (SupportClass.Random.NextDouble() * division.Count);
			Compositepart composite = (Compositepart) division[temp];
			composite.mutate();
			// A swap of a segment's first or last entry also changes the edge that the segment
			// after it counts, or the closing edge of the last one, so every segment is recomputed.
			for (int i = 0; i < division.Count; i++)
				((Compositepart) division[i]).computeValue();
			computeValue();
			// Splits into about 1.5 times as many segments (2 becomes 3, 3 becomes 5) only while
			// segments stay above limit entries. It also requires the value to be below 999/1000
			// of its value at the last split.
			if (body.Length > limit * division.Count && value < valueAtLastDivision * DIVISION_LIMIT / 1000.0)
			{
				// With 20 cities and limit 5, two segments split to 3 (20 > 10) and then to 5 (20
				// > 15); at 5 the test 20 > 25 fails and splitting stops.
				divide((int) (division.Count * 1.5 + 0.5));
				Console.Out.WriteLine(division.Count);
			}
		}



		
		public virtual System.Object Clone()
		{
			Bodypart[] body = new Bodypart[this.body.Length];
			int i;
			for (i = 0; i < body.Length; i++)
			{
				body[i] = this.body[i];
			}
			// divide overwrites valueAtLastDivision, so it is copied back afterwards; the Bodypart
			// objects stay shared with the original.
			Individual newInd = new Individual(body, limit);
			newInd.divide(division.Count);
			newInd.valueAtLastDivision = valueAtLastDivision;
			return newInd;
		}				
		
		
		public virtual void  computeValue()
		{
			double val = 0;
			for (int i = 0; i < division.Count; i++)
			{
				val += ((Compositepart) division[i]).Value;
			}
			this.value = val;
		}
		
		public override System.String ToString()
		{
			string res;
			int i;
			res = valueAtLastDivision + " " + limit + " " + division.Count + " ";
			for (i = 0; i < body.Length; i++)
			{
				res += body[i].ToString() + " ";
			}
			return res + "\n";
		}		
     }
     
	 /// <summary> This class implements a compositepart of a bodypart by a beginning index
	 /// and an end index in the bodypart
	 /// in a composite all the mutations are limited to the scope of a
	 /// composite
	 /// 
	 /// </summary>
	 class Compositepart
	 {
		 public virtual double Value
		 {
			 get 
			 {
				 return this.value;
			 }
			
		 }

		 internal Bodypart[] body;
		 internal int first;
		 internal int last;
		 internal double value;
		 
		 public Compositepart(int first, int last, Bodypart[] body){
				 this.first = first;
				 this.last = last;
				 this.body = body;
				 computeValue();
		 }
		 
		 public virtual void fill(Bodypart[] otherBody)
		 {
			 for (int b = first; b <= last; b++)
				 otherBody[b] = body[b];
		 }
		 
		 public virtual void computeValue()
		 {
			 double val = 0;
			 
			 // Starting one index earlier makes the segment count the edge into its first entry;
			 // segment 0 has none, as entry 0 is reached by the last segment's closing edge.
			 int start=first;
			 if(start>0)
				 --start;
			 for (int j = start + 1; j <= last; j++)
			 {
				 val += body[j - 1].valueComparedTo(body[j]);
			 }
			 if (last == body.Length - 1)
				 val += body[last].valueComparedTo(body[0]);
			 value = val;
		 }
		 
		 public virtual void  mutate()
		 {
			 // Segments of one or two entries are left alone, so the loop below always has at
			 // least three indices to choose from.
			 if (last - first <= 1)
				 return ;
			 int i, j;
			 do 
			 {
				 // Rounding makes both ends of the range half as likely as inner indices; the loop
				 // repeats until i and j differ.
				 i = (int) System.Math.Round(SupportClass.Random.NextDouble() * (last - first)) + first;
				 j = (int) System.Math.Round(SupportClass.Random.NextDouble() * (last - first)) + first;
			 }
			 while (i == j);
			 swap(i, j);
			 computeValue();
		 }
		 
		 private void  swap(int i, int j)
		 {
			 Bodypart temp = body[j];
			 body[j] = body[i];
			 body[i] = temp;
		 }
	 }
     
	 public abstract class Bodypart
	 {
		 public abstract double valueComparedTo(Bodypart bp);
		 public abstract override string ToString();
		 public abstract bool same(Bodypart bd);
		 public abstract void store(BinaryWriter dout);
	 }
     
     public class City : Bodypart
     {
          public int x;
          public int y;
          public int no;

		  public virtual  string Key
			{
			  get 
			  {
				  return "" + x + " " + y;
			  }
          }
          

		  public int cityNo
		  {
            get 
		    {
              return no;
		    }
		  }
          

		  public City(int no, int x, int y)
		  {
			this.no = no;			
		    this.x = x;
		    this.y = y;

            
		  }

		/// <summary>
		/// Reads the coordinates and the number in the order store writes them.
		/// </summary>
		public City(BinaryReader din) {
			x = din.ReadInt32();
			y = din.ReadInt32();
			no = din.ReadInt32();
		}
		
	   
	   public override double valueComparedTo(Bodypart city)
	   {
		 City c = (City) city;
		 // Euclidean distance; for example, (0, 0) to (30, 40) is 50.
		 return System.Math.Sqrt((x - c.x) * (x - c.x) + (y - c.y) * (y - c.y));
	   }
       

		  public override string ToString()
		  {
			return "(" + x + ", " + y + ")";
		  }

       public override bool same(Bodypart bd)
       {
	     City c=(City)bd;
         return (x == c.x && y == c.y);
       }    


		public override void store(BinaryWriter dout) {
			dout.Write(x);
			dout.Write(y);
			dout.Write(no);
			
		}

     }

	 public abstract class BodypartCreator
	 {
		 public abstract Bodypart createBodypart(BinaryReader din);
	 }
	 
	 class CityCreator:BodypartCreator
	 {
		 internal System.Collections.Hashtable hash;
		 internal int length;
	 
		 public CityCreator(int length):base()
		 {
			hash = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable(length));
			this.length = length;
		 }
		 
		 public override Bodypart createBodypart(BinaryReader din)
		 {
			City city = new City(din);
			City temp = (City) hash[city.Key];
			// A later read with the same coordinates gets the earlier object back, even if its
			// number differs, and the newly read City is dropped.
			if (temp != null)
				return temp;
			else
			{
				hash[city.Key] = city;
				return city;
			}
		 }
	 }
}
