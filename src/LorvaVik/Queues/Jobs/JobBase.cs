/*
 * Runs a read sequence against the resolved Protocol as one queued job: ReadCA0, Readspd, ReadSUM,
 * ReadT, Read_CA1 and ReadPing2, each followed by its own completion call, chained as pool-task
 * continuations. Start stops MainQueue's timer, builds the chain, blocks on its final task, then
 * sends ConnetionBreak through MessagingCenter if any step flagged a break. A read that throws
 * does not stop the chain: its completion step logs the error, calls the completion method and
 * lets the next read go ahead. Start ends by setting BlockingQueue.jobDone, which the worker waits
 * on before the next job.
 */
using System;
using System.Threading.Tasks;
using LorvaVik.Drivers;
using Autofac;
using Xamarin.Essentials;
using Termostat.Common;
using Xamarin.Forms;


namespace LorvaVik.Queues.Jobs
{
    public class JobBase : aJob
    {

        private System.IO.Stream stream;

        protected Object argument;
        public string buffer;
        public Protocol protocol;
        
        void Start()
        {

            // Resolved once; every step in the chain below calls into this same instance.
            Protocol proto = App.container.Resolve<Protocol>();

            // With the timer stopped, its Elapsed handler, which enqueues a timer job through PING
            // and TicTimer, does not fire while this sequence runs; this job does not start it
            // again.
            App.mainQueue.StopTimer();
            // First read of the sequence; everything after it is attached as continuations.
            Action act = () =>
            {
                  proto.ReadCA0();
            };

            // Set on any cancellation in the chain or on a failure while waiting. It makes the job
            // report the broken link.
            bool neednextstepbreak = false;
        
            // The chain alternates a read with its completion handler. Each read step is
            // OnlyOnRanToCompletion, and each completion step runs on any outcome; one that finds
            // its read canceled throws, so no later read runs.
            var task = Task.Factory.StartNew(act).ContinueWith((t) =>
            {
                // This first completion step has no continuation option, so it runs whatever
                // ReadCA0 did; unlike the later ones it calls ReadCA0Compleat even on cancellation
                // and does not throw.
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    proto.ReadCA0Compleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("ReadCA0 IsCanceled");
                    neednextstepbreak = true;
                    // The flag is set, yet the chain goes on, because this step itself still runs
                    // to completion and the Readspd step is allowed to start.
                    proto.ReadCA0Compleat();
                }
                else
                {
                    proto.ReadCA0Compleat();

                }
            }).ContinueWith((t) =>
            {
                // Runs only when the ReadCA0 step above ran to completion; if ReadCA0Compleat
                // threw, this step is canceled instead and Readspd is skipped.
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("ReadCA0Compleat IsCanceled");
                    neednextstepbreak = true;
                }
                else
                {
                     // Readspd runs on a pool thread inside this step, so an exception from it
                     // faults this step rather than escaping.
                     proto.Readspd();

                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion
            ).ContinueWith((t) =>
            {
                // Sees the Readspd step's outcome: faulted means Readspd threw and is handled like
                // success apart from the log; canceled means an earlier completion call failed.
                if (t.IsFaulted)
                {
                if (t.Exception != null)
                {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    proto.ReadspdCompleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("Readspd IsCanceled");
                    neednextstepbreak = true;
                    // Throwing here keeps this step from running to completion, which cancels the
                    // OnlyOnRanToCompletion step that follows and so passes the break down the
                    // chain.
                    throw new TaskCanceledException();
                }
                else
                {
                    proto.ReadspdCompleat();

                }
            }).ContinueWith((t) =>
            {
                // Example: if ReadCA0Compleat throws, the Readspd step is canceled, the handler
                // above logs Readspd IsCanceled, sets the flag and throws, so this step is
                // canceled too and ReadSUM never runs.
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("ReadspdCompleat IsCanceled");
                    neednextstepbreak = true;
                }
                else
                {
                     // Third read; reached only after ReadspdCompleat returned normally.
                     proto.ReadSUM();

                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion
            ).ContinueWith((t) =>
            {
                // Same pattern as the Readspd handler: a ReadSUM exception is logged and
                // ReadSUMCompleat still runs, while a canceled step means an earlier link failed.
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                    proto.ReadSUMCompleat();
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("ReadSUM IsCanceled");
                    neednextstepbreak = true;
                    // Passes the break on so ReadT is not started.
                    throw new TaskCanceledException();
                }
                else
                {
                    proto.ReadSUMCompleat();

                }


            }).ContinueWith((t) =>
            {
                if (t.IsFaulted)
                {
                    if (t.Exception != null)
                    {
                        foreach (var innerException in t.Exception.InnerExceptions)
                        {
                            // Handle each inner exception
                            Console.WriteLine(innerException.Message);
                        }
                    }
                }
                else if (t.IsCanceled)
                {
                    Console.WriteLine("ReadSUMCompleat IsCanceled");
                    neednextstepbreak = true;
                }
                else
                {
                    // The time read; its completion is handled by ReadTimeCompleat in the next
                    // step.
                    proto.ReadT();

                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion
               ).ContinueWith((t) =>
                   {
                       if (t.IsFaulted)
                       {
                           if (t.Exception != null)
                           {
                               foreach (var innerException in t.Exception.InnerExceptions)
                               {
                                   // Handle each inner exception
                                   Console.WriteLine(innerException.Message);
                               }
                           }
                           proto.ReadTimeCompleat();
                       }
                       else if (t.IsCanceled)
                       {
                           Console.WriteLine("ReadTIsCanceled");
                           neednextstepbreak = true;
                           // Stops the chain before Read_CA1.
                           throw new TaskCanceledException();
                       }
                       else
                       {
                           proto.ReadTimeCompleat();

                       }


                   }).ContinueWith((t) =>
                   {
                       if (t.IsFaulted)
                       {
                           if (t.Exception != null)
                           {
                               foreach (var innerException in t.Exception.InnerExceptions)
                               {
                                   // Handle each inner exception
                                   Console.WriteLine(innerException.Message);
                               }
                           }
                       }
                       else if (t.IsCanceled)
                       {
                           Console.WriteLine("ReadTimeCompleat IsCanceled");
                           neednextstepbreak = true;
                       }
                       else
                       {
                           // Read_CA1 runs here; its result is handled by ReadCA1Compleat in the
                           // next step.
                           proto.Read_CA1();

                    }
                   }, TaskContinuationOptions.OnlyOnRanToCompletion
                   ).ContinueWith((t) =>
                   {
                       if (t.IsFaulted)
                       {
                           if (t.Exception != null)
                           {
                               foreach (var innerException in t.Exception.InnerExceptions)
                               {
                                   // Handle each inner exception
                                   Console.WriteLine(innerException.Message);
                               }
                           }
                           proto.ReadCA1Compleat();
                       }
                       else if (t.IsCanceled)
                       {
                           Console.WriteLine("Read_CA1 IsCanceled");
                           neednextstepbreak = true;
                           // Stops the chain before ReadPing2.
                           throw new TaskCanceledException();
                       }
                       else
                       {
                           proto.ReadCA1Compleat();

                       }
                   }).ContinueWith((t) =>
                   {
                       if (t.IsFaulted)
                       {
                           if (t.Exception != null)
                           {
                               foreach (var innerException in t.Exception.InnerExceptions)
                               {
                                   // Handle each inner exception
                                   Console.WriteLine(innerException.Message);
                               }
                           }
                       }
                       else if (t.IsCanceled)
                       {
                           Console.WriteLine("ReadCA1Compleat IsCanceled");
                           neednextstepbreak = true;
                       }
                       else
                       {
                           // Last read of the sequence.
                           proto.ReadPing2();

                    }
                   }, TaskContinuationOptions.OnlyOnRanToCompletion
                   ).ContinueWith((t) =>
                   {
                       // Final step, the task Start waits on. Unlike the other completion steps it
                       // does not throw on cancellation, so a break that reached this far ends
                       // here with only the flag set and the wait returns normally.
                       if (t.IsFaulted)
                       {
                           if (t.Exception != null)
                           {
                               foreach (var innerException in t.Exception.InnerExceptions)
                               {
                                   // Handle each inner exception
                                   Console.WriteLine(innerException.Message);
                               }
                           }
                           // A ReadPing2 exception is logged and ReadPing2Compleat still runs, as
                           // with the other reads.
                           proto.ReadPing2Compleat(); ;
                       }
                       else if (t.IsCanceled)
                       {
                           Console.WriteLine("ReadPing2 IsCanceled");
                           neednextstepbreak = true;
                       }
                       else
                       {
                           proto.ReadPing2Compleat();

                       }
                   }
                   )
                       ;
            // Blocks the worker thread until the last step finishes; the earlier steps have all
            // settled by then because each one waits for its predecessor.
            try
            {
                // Если здесь произойдет исключение, тогда строка выведет предупреждение
                // и отобразит каждое из вложенных исключений на консоли
                task.Wait();
            }
            catch (AggregateException aggregateException)
            {
                // Reached only if the final step faulted, for example because ReadPing2Compleat
                // threw; earlier failures are absorbed by the chain and show up only through the
                // flag.
                neednextstepbreak = true;

                foreach (var innerException in aggregateException.InnerExceptions)
                {

                    Console.WriteLine(innerException.Message);
                }
            }
         

            // A step that was canceled or failed means the link broke during the read: the screen
            // closes its dialog, shows the alert and disconnects.
            if (neednextstepbreak)
            {
                Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.ConnetionBreak.ToString());
            }

            // Set after the optional ConnetionBreak message so the worker only moves on once this
            // job is done.
            BlockingQueue.jobDone.Set();
        }

      

        public JobBase()
        {
            ActionWrappers_ = Start;
        }

        public JobBase(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
 

    
    }
}
