// Stand-in for FluentValidation's MVC integration of the older host, which FluentValidation 9.5.4
// no longer holds: the attribute that names a model's validator and the model validator provider
// that runs it (the validator made with its constructor's services) when the model is bound.
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using FluentValidation;
using Nop.Core.Infrastructure;

namespace FluentValidation.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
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
    using FluentValidation.Attributes;

    public class FluentValidationModelValidatorProvider : ModelValidatorProvider
    {
        public override IEnumerable<ModelValidator> GetValidators(ModelMetadata metadata, ControllerContext context)
        {
            var attribute = metadata.PropertyName == null
                ? (ValidatorAttribute)Attribute.GetCustomAttribute(metadata.ModelType, typeof(ValidatorAttribute))
                : null;
            if (attribute != null)
                yield return new FluentValidationModelValidator(metadata, context, attribute.ValidatorType);
        }

        private class FluentValidationModelValidator : ModelValidator
        {
            private readonly Type _validatorType;

            public FluentValidationModelValidator(ModelMetadata metadata, ControllerContext context, Type validatorType)
                : base(metadata, context)
            {
                _validatorType = validatorType;
            }

            public override IEnumerable<ModelValidationResult> Validate(object container)
            {
                if (Metadata.Model == null)
                    yield break;
                var validator = (IValidator)EngineContext.Current.ContainerManager.ResolveUnregistered(_validatorType);
                foreach (var error in validator.Validate(new ValidationContext<object>(Metadata.Model)).Errors)
                    yield return new ModelValidationResult { MemberName = error.PropertyName, Message = error.ErrorMessage };
            }
        }
    }
}
