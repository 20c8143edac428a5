/*
 * Checks the ViewModel base class: property values stored under the calling property's name, the
 * change events each set raises, and the overload that takes a name and a text. It also checks the
 * static selection event of PropertyCollection and Command's execute and can-execute handling.
 */
using System.Collections.Generic;
using TallaRio;
using Xunit;

namespace Tests
{
    public class TallaRioTests
    {
        /// <summary>
        /// The accessors pass no name, so the base class must take it from the calling property.
        /// </summary>
        class Model : ViewModel
        {
            public string Name { get { return Getstring(); } set { SetValue(value); } }
            public int Doors { get { return GetInt(); } set { SetValue(value); } }
            public void SetByName(string name, string text) { SetValue(name, text); }
        }

        [Fact]
        public void NamelessAccessorsUseThePropertyName()
        {
            var model = new Model();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            model.Name = "Ford";
            model.Doors = 3;
            Assert.Equal("Ford", model.Name);
            Assert.Equal(3, model.Doors);
            // The indexer reads the same store by the property's name.
            Assert.Equal("Ford", model["Name"]);
            // Each set raises one change event named after its property, in the order of the sets.
            Assert.Equal(new[] { "Name", "Doors" }, changed);
        }

        [Fact]
        public void SetValueWithNameAndTextStoresTextUnderName()
        {
            var model = new Model();
            // The first argument is the key and the second the value; ContainsKey shows the text
            // was not used as a key.
            model.SetByName("Name", "Vauxhall");
            Assert.Equal("Vauxhall", model.Name);
            Assert.False(model.ContainsKey("Vauxhall"));
        }

        [Fact]
        public void FireSelectionChangedReachesListenerWithItem()
        {
            object seen = null;
            // The ?. leaves seen null if the argument is not a SelectedEventArg<string>.
            System.EventHandler<PropertyEventArgs> listener = (s, e) => seen = (e as SelectedEventArg<string>)?.Item;
            PropertyCollection.SelectionChanged += listener;
            try
            {
                // FireSelectionChanged wraps the item in a SelectedEventArg before the listeners
                // get it.
                PropertyCollection.FireSelectionChanged("AB12 CDE");
            }
            finally
            {
                PropertyCollection.SelectionChanged -= listener;
            }
            Assert.Equal("AB12 CDE", seen);
        }

        [Fact]
        public void CommandAsksCanExecuteAndRaisesChange()
        {
            bool allowed = false, executed = false;
            int raised = 0;
            // Both delegates read the captured flags, so the test can switch what CanExecute
            // answers.
            var command = new Command(p => executed = true, p => allowed);
            command.CanExecuteChanged += (s, e) => raised++;
            Assert.False(command.CanExecute(null));
            allowed = true;
            // CanExecute reads the predicate on each call, and listeners hear of the change only
            // through RaiseCanExecute, so raised ends at 1.
            command.RaiseCanExecute();
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.True(executed);
            Assert.Equal(1, raised);
            // A command built without a predicate can execute.
            Assert.True(new Command(p => { }).CanExecute(null));
        }
    }
}
