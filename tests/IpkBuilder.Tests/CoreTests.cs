/*
 * Checks the shared core helpers: the Verify extension methods, ExceptionGenerator, and the
 * Disposable base class with DisposeIfNotNull. Each assertion pins the exception type a helper
 * throws and, where checked, its ParamName or Message. The nested CountingDisposable counts
 * managed cleanups and exposes the disposed check so the base class's once-only disposal can be
 * observed.
 */
using System;
using NationalInstruments;
using NationalInstruments.Core;
using Xunit;

namespace IpkBuilder.Tests
{
    public sealed class CoreTests
    {
        /// <summary>
        /// Counts calls to DisposeManagedResources and exposes ThrowIfDisposed through Use.
        /// </summary>
        private sealed class CountingDisposable : Disposable
        {
            public int ManagedDisposals { get; private set; }

            public void Use()
            {
                ThrowIfDisposed();
            }

            protected override void DisposeManagedResources()
            {
                ManagedDisposals++;
            }
        }

        [Fact]
        public void Verifier_ThrowsTheExceptionOfEachCheck()
        {
            // A null string gives ArgumentNullException carrying the name; an empty string or
            // empty array gives ArgumentException.
            Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => ((string)null).VerifyArgumentIsNotNullOrEmpty("name")).ParamName);
            Assert.Throws<ArgumentException>(() => string.Empty.VerifyArgumentIsNotNullOrEmpty("name"));
            Assert.Throws<ArgumentException>(() => new int[0].VerifyArgumentIsNotNullOrEmpty("items"));
            // The value checks throw InvalidOperationException rather than an argument exception.
            Assert.Throws<InvalidOperationException>(() => ((object)null).VerifyValueIsNotNull("state"));
            Assert.Throws<InvalidOperationException>(() => string.Empty.VerifyValueIsNotNullOrEmpty("state"));
            Assert.Throws<ArgumentException>(() => new[] { "a", null }.VerifyArgumentIsNotNullOrContainsNull("items"));
            // The range upper bound is exclusive: 3 against a count of 3 fails while 2 passes
            // further down; -1 against a two-element array fails.
            Assert.Throws<ArgumentOutOfRangeException>(() => 3.VerifyArgumentInRange(3, "index"));
            Assert.Throws<ArgumentOutOfRangeException>(() => (-1).VerifyArgumentInRange(new int[2], "index"));
            Assert.Throws<ArgumentException>(() => "text".VerifyArgumentIsOfType<Uri>("value"));
            var shared = new object();
            Assert.Throws<ArgumentException>(() => shared.VerifyArgumentNotReferenceEqualsTo(shared, "value"));

            2.VerifyArgumentInRange(3, "index");
            "x".Verify(value => value.Length == 1, ExceptionGenerator.Argument, "unused");
            // A failing predicate with ArgumentMessage yields an ArgumentException whose ParamName
            // is the name passed.
            var failed = Assert.Throws<ArgumentException>(() => "xy".Verify(value => value.Length == 1, ExceptionGenerator.ArgumentMessage, "value", "too long"));
            Assert.Equal("value", failed.ParamName);
            // A null exception generator is itself refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => "x".Verify(true, null, "value"));
        }

        [Fact]
        public void ExceptionGenerator_RejectsMissingNamesAndMessages()
        {
            Assert.Equal("arg", Assert.Throws<ArgumentNullException>(() => ExceptionGenerator.ArgumentNull("arg")).ParamName);
            Assert.Equal("arg", Assert.Throws<ArgumentOutOfRangeException>(() => ExceptionGenerator.ArgumentOutOfRangeMessage("arg", "bad")).ParamName);
            Assert.Equal("broken", Assert.Throws<InvalidOperationException>(() => ExceptionGenerator.InvalidOperation("broken")).Message);
            Assert.Throws<ArgumentException>(() => ExceptionGenerator.Argument(string.Empty));

            // The generators check their own inputs: a null name throws ArgumentNullException
            // naming "valueName", and an empty message or name throws ArgumentException.
            Assert.Equal("valueName", Assert.Throws<ArgumentNullException>(() => ExceptionGenerator.ArgumentNull(null)).ParamName);
            Assert.Throws<ArgumentException>(() => ExceptionGenerator.InvalidOperation(string.Empty));
            Assert.Throws<ArgumentException>(() => ExceptionGenerator.ArgumentNullMessage("arg", string.Empty));
        }

        [Fact]
        public void Disposable_CleansUpOnceAndThenRefusesUse()
        {
            var disposable = new CountingDisposable();
            disposable.Use();

            disposable.Dispose();
            // A second Dispose does nothing more, so the count below stays at 1.
            disposable.Dispose();

            Assert.True(disposable.IsDisposed);
            Assert.Equal(1, disposable.ManagedDisposals);
            // After disposal the ThrowIfDisposed check in Use throws ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => disposable.Use());
            ((IDisposable)null).DisposeIfNotNull();
            var other = new CountingDisposable();
            // DisposeIfNotNull disposes a live object, while the null call above does nothing.
            other.DisposeIfNotNull();
            Assert.True(other.IsDisposed);
        }
    }
}
