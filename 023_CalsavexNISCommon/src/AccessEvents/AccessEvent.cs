/*
 * Presents an access context as a Log entry. The constructor that takes an AccessLog picks a
 * context subclass from the log's runtime type and copies the log's category and dates. Almost
 * every property then reads through to that context, so a context must be set before those
 * properties are used. ToLog goes the other way: the context builds a fresh log, and this event's
 * Id and dates are stamped onto it.
 */
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.AccessEvents
{
    [Serializable]
    public class AccessEvent : Log
    {
        private Calsavex.NIS.Common.Events.AccessEvents.AccessContext _context;

        public AccessEvent()
        {
        }

        public AccessEvent(Calsavex.NIS.Common.Events.AccessEvents.AccessContext context)
        {
            _context = context;
        }

        public AccessEvent(ITorlaren torlaren, AccessLog log)
        {
            // Derived log types are tested before their bases. DevicePersonAccessLog and
            // OperatorPersonAccessLog are also PersonAccessLog, as the contexts' base calls show.
            // Testing PersonAccessLog first would send them to the plain PersonContext and lose
            // the button or operator.
            if(log is DevicePersonAccessLog)
            {
                _context = new Calsavex.NIS.Common.Events.AccessEvents.DevicePersonContext(torlaren, (DevicePersonAccessLog)log);
            }
            else if(log is OperatorPersonAccessLog)
            {
                _context = new Calsavex.NIS.Common.Events.AccessEvents.OperatorPersonContext(torlaren, (OperatorPersonAccessLog)log);
            }
            else if(log is OperatorAccessLog)
            {
                _context = new Calsavex.NIS.Common.Events.AccessEvents.OperatorContext(torlaren, (OperatorAccessLog)log);
            }
            else if(log is PersonAccessLog)
            {
                _context = new Calsavex.NIS.Common.Events.AccessEvents.PersonContext(torlaren, (PersonAccessLog)log);
            }
            else if(log is DeviceAccessLog)
            {
                _context = new Calsavex.NIS.Common.Events.AccessEvents.DeviceContext(torlaren, (DeviceAccessLog)log);
            }
            // Category and dates live on the Log base rather than on the context, so they are
            // copied here.
            CategoryId = log.CategoryId;
            Category = log.Category;
            ExecutionDate = log.ExecutionDate;
            RegisteredDate = log.RegisteredDate;
        }

        public bool IsDenied { get { return _context.IsDenied; } }

        public bool IsGranted { get { return _context.IsGranted; } }


        [NotMapped]
        public ICompositePerson CompsositePerson
        {
            get { return _context.CompositePerson; }
        }

        [NotMapped]
        public ICompositeCard CompositeCard
        {
            get { return _context.CompositeCard; }
        }

        [NotMapped]
        public ICard Card
        {
            get { return _context.Card; }
        }

        [NotMapped]
        public DorsaTor.Essential.User Operator
        {
            get { return _context.Operator; }
        }

        [NotMapped]
        public long CompositePersonId
        {
            // -1 marks an event with no resolved person, because the Id itself cannot be null.
            get 
            {
                if (CompsositePerson == null)
                    return -1;
                return CompsositePerson.Id;
            }
        }

        [NotMapped]
        public AppObject Device
        {
            // The last entry of the path is taken as the device; Enumerable.Last throws on an
            // empty path.
            get { return Path.Last(); }
        }

        [NotMapped]
        public long CardNumber
        {
            get { return _context.CardNumber; }
        }

        [NotMapped]
        public long DeviceId
        {
            // The count is checked first, so an empty path yields -1 instead of the exception
            // Device would throw.
            get
            {
                if (Path.Count == 0)
                    return -1;
                return Device.Id;
            }
        }

        [NotMapped]
        public List<AppObject> Path
        {
            get { return _context.Path; }
        }

        public override string TypeDescription
        {
            get { return _context.ShortDescription; }
        }

        public override string DescriptionWithAdditionaInfo
        {
            get { return _context.LongDescription; }
        }

        public override string Name
        {
            get { return _context.Name; }
        }

        /// <summary>
        /// The context rebuilds the log from its device, person, card and operator data. Id and
        /// both dates are not held by the context, so they are set here; an event loaded with Id 7
        /// yields a log with Id 7 and the same dates.
        /// </summary>
        public AccessLog ToLog()
        {
            var log = _context.ToLog();
            log.Id = Id;
            log.ExecutionDate = ExecutionDate;
            log.RegisteredDate = RegisteredDate;
            return log;
        }
    }
}
