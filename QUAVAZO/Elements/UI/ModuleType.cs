/*
 * Module categories, from Feature and Integration through Dashboard and Admin to Composite and
 * Custom.
 */
namespace QUAVAZO.Elements.UI;

public enum ModuleType
{
    Feature,
    Integration,
    DataProcessing,
    Reporting,
    Automation,
    Loyalty,
    Discount,
    Inventory,
    Billing,
    Marketing,
    Editor,
    Dashboard,
    ReportViewer,
    Configuration,
    Core,
    Utility,
    Admin,
    Composite,
    Custom
}
