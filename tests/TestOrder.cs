using Xunit;

// The programs keep process-wide state (their settings, the drivers that ScaleEnumerator creates once,
// the serial lines), so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
