/*
 * Callback signature that receives the Template that was chosen.
 */
using OnTheGo.Models;

namespace OnTheGo.Pages
{
    public delegate void TemplateSelected(Template template);
}
