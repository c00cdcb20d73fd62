/*
 * Combines several MVC action results into one. Results come from the two-argument constructor or
 * from AddActionResult, and ExecuteResult runs each of them in the order it was added.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ObneRia.Nop.Framework.ActionResults
{
    public class AggregateActionResultnorveRia : ActionResult
    {
        private readonly ActionResult _firstActionResult;
        private readonly ActionResult _secondActionResult;
        private readonly List<ActionResult> _actionResults = new List<ActionResult>();

        public AggregateActionResultnorveRia()
        {
            
        }

        public AggregateActionResultnorveRia(ActionResult firstActionResult, ActionResult secondActionResult)
        {
            this._actionResults.Add(firstActionResult);
            this._actionResults.Add(secondActionResult);
        }

        public override void ExecuteResult(ControllerContext context)
        {
            // All results run against the same controller context and response, one after another;
            // an empty list runs nothing.
            this._actionResults.ForEach(actionResult => actionResult.ExecuteResult(context));
        }

        public void AddActionResult(ActionResult actionResult)
        {
            this._actionResults.Add(actionResult);
        }
    }
}
