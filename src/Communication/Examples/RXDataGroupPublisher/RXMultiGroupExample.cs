/*
 * Runs a console session that publishes a once-per-second price sequence as a data group and feeds
 * streams from stream-added notifications into it. Main drives it; Prices supplies the messages.
 */
using System;
using System.Reactive.Linq;

namespace GarnoNia.Nirvana.Examples
{
    class RXMultiGroupExample
    {
        static void Main(string[] args)
        {
            // The first command-line argument is required; with no arguments this throws
            // IndexOutOfRangeException.
            using( var session = new Session(args[0]))
            {
                session.DataGroups.EnableAdmin = true;
                session.Initialize();
                session.AsynchronousExceptionRaised += (s, e) =>
                {
                    Console.WriteLine("errror!");
                };

                Console.WriteLine("Initialized");
                var priceDataGroup = NirvanaRx.CreateDataGroup(session.DataGroups, Prices(), "Prices");

                session.DataGroups.ToStreamAddedObservable().Where(x => x.Group.Name == "").Select(x => x.Stream).Subscribe(priceDataGroup.AddStream);
                    

                // Blocks until Enter while Interval keeps emitting prices on scheduler threads.
                Console.ReadLine();

                session.DataGroups.DeleteDataGroup(priceDataGroup.Name);
                Console.WriteLine(priceDataGroup.Name + " deleted...");
                Console.ReadLine();
            }
            
        }

        public static IObservable<IMessage> Prices()
        {
            // The counter starts at 0, so one second in, "Price: 0" is logged and then sent.
            return Observable.Interval(TimeSpan.FromSeconds(1)).Do(x => Console.WriteLine("Price: " + x)).Select(x => new Message("Price: " + x, null)); 
        }
    }
}
