// Stand-in for FluentValidation's MVC integration of the older host (its [Validator] attribute and
// MVC validator provider are served by no registry for FluentValidation 9.5.4): a bound model whose
// type names a validator is checked by it, the validator made with its constructor's services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using FluentValidation.Attributes;
using Nop.Core.Infrastructure;

namespace FluentValidation.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class ValidatorAttribute : Attribute
    {
        public ValidatorAttribute(Type validatorType)
        {
            ValidatorType = validatorType;
        }

        public Type ValidatorType { get; private set; }
    }
}

namespace FluentValidation.Mvc
{
    public class FluentValidationModelValidatorProvider : ModelValidatorProvider
    {
        public override IEnumerable<ModelValidator> GetValidators(ModelMetadata metadata, ControllerContext context)
        {
            var attribute = (ValidatorAttribute)Attribute.GetCustomAttribute(metadata.ModelType, typeof(ValidatorAttribute));
            if (attribute != null)
                yield return new FluentValidationModelValidator(metadata, context, attribute.ValidatorType);
        }
    }

    /// <summary>
    /// The validator's errors, each under the name of its property.
    /// </summary>
    public class FluentValidationModelValidator : ModelValidator
    {
        private readonly Type _validatorType;

        public FluentValidationModelValidator(ModelMetadata metadata, ControllerContext controllerContext, Type validatorType)
            : base(metadata, controllerContext)
        {
            _validatorType = validatorType;
        }

        public override IEnumerable<ModelValidationResult> Validate(object container)
        {
            if (Metadata.Model == null)
                return Enumerable.Empty<ModelValidationResult>();
            var validator = (IValidator)EngineContext.Current.ContainerManager.ResolveUnregistered(_validatorType);
            return validator.Validate(new ValidationContext<object>(Metadata.Model)).Errors
                .Select(e => new ModelValidationResult { MemberName = e.PropertyName, Message = e.ErrorMessage }).ToList();
        }
    }
}
