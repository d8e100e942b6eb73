/*
 * Mutates a 30-city zigzag tour 2000 times, then checks that it was split and that its value still
 * equals the closed tour length.
 */
using System.Linq;
using TravelingSalesManWindow;
using Xunit;

public class IndividualTests
{
    [Fact]
    public void Mutate_SplitsTheTourAndKeepsValueEqualToItsLength()
    {
        // 30 cities on a line, visited in a zigzag: random swaps soon find shorter tours.
        Bodypart[] body = new Bodypart[30];
        for (int i = 0; i < body.Length; i++)
            body[i] = new City(i, i % 2 == 0 ? i * 10 : 300 - i * 10, 0);
        Individual individual = new Individual(body, 5);

        for (int i = 0; i < 2000; i++)
            individual.mutate();

        // The tour starts as one segment, and splits go from 1 to 2 to 3, so this needs at least
        // two splits.
        Assert.True(individual.division.Count > 2);
        // The modulo adds the closing edge from the last city back to the first.
        double length = body.Select((city, i) => city.valueComparedTo(body[(i + 1) % body.Length])).Sum();
        Assert.Equal(length, individual.Value, 6);
    }
}
