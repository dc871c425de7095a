namespace Common
{
    /// <summary>
    /// Packing counters of a project: portions in the open box, their weight, boxes on the open
    /// pallet and closed pallets. Every change is a RegistrationItem that can be cancelled. Box and
    /// pallet closes happen in two steps, so that their label prints with the totals before the
    /// counters move on.
    /// </summary>
    public class Registrator
    {
        public class RegistrationItem
        {
            public bool Portion { get; internal set; }

            /// <summary>
            /// A box close; when neither Portion nor Box is set, a pallet close.
            /// </summary>
            public bool Box { get; internal set; }

            // The counters before this registration.
            public decimal PortionCount { get; internal set; }
            public decimal BoxCount { get; internal set; }
            public decimal PalletCount { get; internal set; }
            internal decimal BoxWeight;

            internal decimal Weight;
            internal bool Committed;
            internal bool Cancelled;

            public override string ToString()
            {
                string kind = Portion ? $"portion {Weight}" : Box ? "box" : "pallet";
                return $"{kind} (portions {PortionCount}, boxes {BoxCount}, pallets {PalletCount})";
            }
        }

        private readonly Project m_project;

        public Registrator(Project project)
        {
            m_project = project;
        }

        public decimal PortionCount => m_project.PortionCount;
        public decimal BoxCount => m_project.BoxCount;
        public decimal BoxWeight => m_project.BoxWeight;

        public RegistrationItem RegisterPortion(decimal weight)
        {
            RegistrationItem item = NewItem();
            item.Portion = true;
            item.Weight = weight;
            m_project.PortionCount++;
            m_project.BoxWeight += weight;
            Commit(item);
            return item;
        }

        public RegistrationItem BeginCloseBox()
        {
            RegistrationItem item = NewItem();
            item.Box = true;
            return item;
        }

        public RegistrationItem BeginClosePallet()
        {
            return NewItem();
        }

        public void CommitCloseBox(RegistrationItem item)
        {
            m_project.PortionCount = 0;
            m_project.BoxWeight = 0;
            m_project.BoxCount++;
            Commit(item);
        }

        public void CommitCloseContainter(RegistrationItem item)
        {
            m_project.BoxCount = 0;
            m_project.PalletCount++;
            Commit(item);
        }

        /// <summary>
        /// Undoes a committed item, or drops a pending one. An item is undone only once.
        /// </summary>
        public void Cancel(RegistrationItem item)
        {
            if (item == null || item.Cancelled) return;
            item.Cancelled = true;
            if (!item.Committed) return;

            if (item.Portion)
            {
                m_project.PortionCount--;
                m_project.BoxWeight -= item.Weight;
            }
            else if (item.Box)
            {
                m_project.PortionCount = item.PortionCount;
                m_project.BoxWeight = item.BoxWeight;
                m_project.BoxCount--;
            }
            else
            {
                m_project.BoxCount = item.BoxCount;
                m_project.PalletCount--;
            }
        }

        /// <summary>
        /// The newest committed registration not yet cancelled, or null.
        /// </summary>
        public RegistrationItem Last()
        {
            while (m_project.History.Count > 0 && m_project.History.Peek().Cancelled) m_project.History.Pop();
            return m_project.History.Count > 0 ? m_project.History.Peek() : null;
        }

        private RegistrationItem NewItem()
        {
            return new RegistrationItem
            {
                PortionCount = m_project.PortionCount,
                BoxCount = m_project.BoxCount,
                PalletCount = m_project.PalletCount,
                BoxWeight = m_project.BoxWeight,
            };
        }

        private void Commit(RegistrationItem item)
        {
            item.Committed = true;
            m_project.History.Push(item);
        }
    }
}
