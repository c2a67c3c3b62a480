using System;
using LorvaVik.Drivers;
using LorvaVik.ViewModels;
using Autofac;

namespace LorvaVik.Queues.Jobs
{
    /// <summary>
    /// Full settings write: the CA0, spd, sum and CA1 blocks, each followed by its completion
    /// handler, all in one job. Like JobBase, a step runs only after the previous completion
    /// handler returned normally; the screen's handler throws to end the write.
    /// </summary>
    public class JobWBase : aJob
    {

        protected Object argument;

        void Start()
        {
            Protocol proto = App.container.Resolve<Protocol>();
            BarsMainVM vm = App.container.Resolve<BarsMainVM>();
            var steps = new (Func<string> block, Action write, Action compleat)[]
            {
                (vm.CreateBlock1, proto.WriteCA0, proto.WriteCA0Compleat),
                (vm.CreateBlock2, proto.WriteSPD, proto.WriteSPDCompleat),
                (vm.CreateBlock3, proto.Write_SUM, proto.WriteSUMCompleat),
                (vm.CreateBlock4, proto.Write_CA1, proto.WriteCA1Compleat),
            };

            bool neednextstepbreak = false;
            try
            {
                foreach (var step in steps)
                {
                    try
                    {
                        proto.argument = step.block();
                        step.write();
                    }
                    catch (Exception ex)
                    {
                        // As in JobBase, a failed write still gets its completion handling.
                        Console.WriteLine(ex.Message);
                    }
                    step.compleat();
                }
            }
            catch (Exception ex)
            {
                neednextstepbreak = true;
                Console.WriteLine(ex.Message);
            }

            if (neednextstepbreak)
            {
                Xamarin.Forms.MessagingCenter.Send<object>(this, EventPoolEnum.EventPoolAllowedEvents.CloseDialog.ToString());
            }

            BlockingQueue.jobDone.Set();
        }

        public JobWBase(Object _argument)
        {
            this.argument = _argument;
            ActionWrappers_ = Start;
        }
    }
}
